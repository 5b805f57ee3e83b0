/*
 * Exposes the library version and author as compile-time string constants.
 */
namespace MelvaVio{
public static class LibraryInfo{
 public const string Version="0.1.0";
 public const string Author="MimeRa";
}
}
