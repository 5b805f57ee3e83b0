/*
 * Names four dialog outcomes, numbered 0 to 3, including following a link.
 */
namespace MelvaVio{
internal enum BrandedDialogResult{
 Yes=0,
 No=1,
 Cancel=2,
 FollowLink=3
}
}
