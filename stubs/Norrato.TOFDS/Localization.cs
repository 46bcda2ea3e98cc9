// Stand-in for the vendor library's localization (Norrato.TOFDS): the texts are kept in English.
namespace Norrato.TOFDS
{
    public static class Localization
    {
        /// <summary>A message box text in the user's language; the stand-in has English only.</summary>
        public static string LocalizeMsgBox(string text)
        {
            return text;
        }
    }
}
