/*
 * Four failure kinds; the settings view maps each to its own localized message.
 */
namespace MelvaVio.YTMusic{
internal enum CompatibilityProblem{
 Running=0,
 Busy=1,
 Changed=2,
 Backup=3
}
}
