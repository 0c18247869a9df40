/*
 * Parses a text format of "attribute: value" lines, where records are separated by blank lines,
 * into user name, phone, email and display name. The constructor splits the content into lines,
 * drops a leading version header and stores the attribute names taken from the options. Each
 * GetNext call reads one record starting at lineIndex, which carries over between calls. It joins
 * continuation lines, decodes base64 values and copies each value whose attribute name matches one
 * of the stored names. It throws when a record has no user name value.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using System;
using System.Linq;
using System.Text;

namespace WELVALIA.Core.Realms.Import
{
    internal class RealmImportLdfParser : IRealmImportParser
    {
        /// <summary>
        /// Holds the split input. lineIndex is the position of the next unread line and starts at
        /// 0.
        /// </summary>
        string[] lines;
        int lineIndex;
        /// <summary>
        /// These attribute names are matched with string.Equals, which is an exact, case-sensitive
        /// comparison.
        /// </summary>
        string userAttribute;
        string phoneAttribute;
        string emailAttribute;
        string displaynameAttribute;

        const string versionAttribute = "version";

        public RealmImportLdfParser(string content, RealmImportOptions options)
        {
            // Windows, Unix and old Mac line endings are all accepted when splitting.
            lines = content.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
            // This runs before parsing, so a version header never reaches GetNext as an attribute
            // line.
            lines = RemoveVersionLine(lines);
            userAttribute = options.UserNameColumn;
            phoneAttribute = options.UserPhoneColumn;
            emailAttribute = options.UserEmailColumn;
            displaynameAttribute = options.UserDisplaynameColumn;
        }

        /// <summary>
        /// The first two lines are dropped only when the first starts with "version:" and the
        /// second is blank. A version line that is not followed by a blank line stays and is parsed
        /// as an ordinary attribute.
        /// </summary>
        private static string[] RemoveVersionLine(string[] lines)
        {
            if (lines.Length >= 2 &&
                lines[0].StartsWith(versionAttribute + ':') &&
                lines[1].Trim() == "")
            {
                lines = lines.Skip(2).ToArray();
            }
            return lines;
        }

        public bool GetNext(out string user, out string phone, out string email, out string displayname)
        {
            user = "";
            phone = "";
            email = "";
            displayname = "";
            // For example, "uid: bob\n" splits into ["uid: bob", ""]. The first call returns bob
            // and leaves lineIndex at 2, and the second call returns false here.
            if (lineIndex == lines.Length)
                return false;
            while (lineIndex != lines.Length)
            {
                var line = lines[lineIndex++];

                // A blank line ends the record, and any further blank lines are skipped so the
                // next call starts at an attribute line. If a record begins with a blank line, the
                // record is empty and fails the user name check at the end.
                if (line.Length == 0)
                {
                    while (lineIndex != lines.Length
                        && lines[lineIndex].Length == 0)
                    {
                        lineIndex++;
                    }
                    break;
                }

                // The first colon splits the line, so the value itself may contain colons.
                var separatorIndex = line.IndexOf(':');
                if (separatorIndex == -1)
                    throw new WelvaliaRealmImportException(string.Format("Missing value separator ':' (line: {0})", lineIndex));
                var delimiterEndIndex = separatorIndex + 1;
                // A line that ends right after its colon, such as "cn:", is rejected.
                if (delimiterEndIndex == line.Length)
                    throw new WelvaliaRealmImportException(string.Format("Improper delimiter (line: {0})", lineIndex));
                // A "::" separator marks a base64-encoded value, which is decoded as UTF-8.
                var isEncoded = line[delimiterEndIndex] == ':';
                if (isEncoded)
                    delimiterEndIndex++;
                // Exactly one space must follow ":" or "::". "cn:bob" is rejected, and any extra
                // leading spaces become part of the value.
                if (line[delimiterEndIndex] != ' ')
                    throw new WelvaliaRealmImportException(string.Format("Improper delimiter (line: {0})", lineIndex));
                var attribute = line.Substring(0, separatorIndex);
                var eachValue = line.Substring(delimiterEndIndex + 1);
                // A following line that starts with a space continues the value without that
                // space. For example, "cn: ab" then " cd" gives "abcd".
                while (lineIndex != lines.Length)
                {
                    line = lines[lineIndex];
                    if (line.Length == 0 || line[0] != ' ')
                        break;
                    eachValue += line.Substring(1);
                    lineIndex++;
                }
                // A value that is still empty after continuation lines are joined, such as "cn: "
                // on its own, is an error.
                if (eachValue.Length == 0)
                    throw new WelvaliaRealmImportException(string.Format("Missing value (line: {0})", lineIndex));
                // Invalid base64 throws FormatException from Convert and is not wrapped here.
                if (isEncoded)
                    eachValue = Encoding.UTF8.GetString(Convert.FromBase64String(eachValue));

                // These checks are separate ifs, so one attribute can fill several fields when the
                // options repeat a name. Attributes that match nothing are ignored, and a repeated
                // attribute line overwrites the earlier value.
                if (attribute.Equals(userAttribute))
                    user = eachValue;
                if (attribute.Equals(phoneAttribute))
                    phone = eachValue;
                if (attribute.Equals(emailAttribute))
                    email = eachValue;
                if (attribute.Equals(displaynameAttribute))
                    displayname = eachValue;
            }
            // A record with no user attribute throws. lineIndex has already moved past that
            // record.
            if (user.Length == 0)
                throw new WelvaliaRealmImportException(string.Format("Missing user name item {0} (line: {1})", userAttribute, lineIndex));
            return true;
        }

    }
}
