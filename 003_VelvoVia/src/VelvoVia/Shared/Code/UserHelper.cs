/*
 * Accepts an email only when it is non-empty and contains both '@' and '.', so "a@b" fails; a null
 * address short-circuits before Contains is called.
 */
namespace VelvoVia
{ 
    public static class UserHelper
    {
        public static bool IsEmailValid(string mail)
        {
            bool result = false;

            result = result || string.IsNullOrEmpty(mail);
            result = result || !mail.Contains("@");
            result = result || !mail.Contains(".");

            return !result;
        }
    }
}
