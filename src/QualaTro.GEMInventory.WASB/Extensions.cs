/*
 * Client string helpers that build profile initials from a display name and generate time-based
 * identifiers.
 */
namespace QualaTro.GEMInventory.WASB
{
    public static class Extensions
    {
        public static string GetProfileLetters(this string displayName)
        {
            string[] names = (displayName ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (names.Length == 0)
            {
                return string.Empty;
            }
            // With two or more words, the first letters of the first and last words are used, so
            // "ann marie smith" gives "AS", "ann" gives "A", and null or blank input gives empty.
            string letters = names.Length > 1 ? $"{names[0][0]}{names[^1][0]}" : names[0][..1];
            return letters.ToUpper();
        }

        public static string GenerateID()
        {
            // Twelve digits of local time to the second plus a number from 100 to 999, so IDs made
            // in the same second differ only by that suffix.
            return $"{DateTime.Now:yyMMddHHmmss}{Random.Shared.Next(100, 1000)}";
        }
    }
}
