/*
 * Splits a space-separated full name into first, middle and last parts for use as action methods,
 * and marks the class with MethodLibrary. Each method splits on a single space character only, so
 * tabs and other whitespace stay inside a part, and a null name throws NullReferenceException from
 * the string call.
 */
namespace Sage.Common.Actions.Libraries
{
    using System;
    using Sage.Common.Actions;

    /// <summary>
    /// Action methods for working with names.
    /// </summary>
    [MethodLibrary]
    public static class Name
    {
        /// <summary>
        /// Given a string with a format like &quot;[First_Name] [Middle_Name] [Last_Name]&quot;, returns
        /// the &quot;[First_Name]&quot; portion.
        /// </summary>
        /// <param name="name">Full name string.</param>
        /// <returns>First name, or the whole string if it contains no space.</returns>
        public static string GetFirstName(string name)
        {
            // Only the first space matters: "Ann Marie Lee" gives "Ann", and a name with no space
            // comes back whole.
            int spaceIndex = name.IndexOf(' ');
            return spaceIndex == -1 ? name : name.Substring(0, spaceIndex);
        }

        /// <summary>
        /// Given a string with a format like &quot;[First_Name] [Middle_Name] [Last_Name]&quot;, returns
        /// the &quot;[Middle_Name]&quot; portion.
        /// </summary>
        /// <param name="name">Full name string.</param>
        /// <returns>Middle name, or <c>null</c> if not found.</returns>
        public static string GetMiddleName(string name)
        {
            // Split keeps empty entries, so "Ann  Lee" with two spaces gives three parts and
            // yields an empty middle name rather than null.
            string[] parts = name.Split(' ');
            if (parts.Length < 3)
                return null;

            // All inner parts are joined with a space, so "A B C D" gives "B C"; fewer than
            // three parts has already returned null.
            string middle = string.Empty;
            for (int i = 1; i < parts.Length - 1; i++)
            {
                middle += (i == 1) ? parts[i] : " " + parts[i];
            }

            return middle;
        }

        /// <summary>
        /// Given a string with a format like &quot;[First_Name] [Middle_Name] [Last_Name]&quot;, returns
        /// the &quot;[Last_Name]&quot; portion.
        /// </summary>
        /// <param name="name">Full name string.</param>
        /// <returns>Last name, or <c>null</c> if not found.</returns>
        public static string GetLastName(string name)
        {
            // Takes everything after the last space, so "Ann Marie Lee" gives "Lee", a trailing
            // space gives an empty string, and a single word gives null.
            int spaceIndex = name.LastIndexOf(' ');
            return spaceIndex == -1 ? null : name.Substring(spaceIndex + 1);
        }
    }
}
