/*
 * Reads user rows from delimited text and hands back the user name, phone, email and display name
 * for one row per GetNext call. The constructor sets up the CsvReader with the delimiter, the
 * header flag and a rule that skips blank rows. Without a header, column positions are parsed from
 * the options as integers right away. With a header, they are looked up by name on the first
 * GetNext call, and checkHeader is then cleared so later calls go straight to data rows. Dispose
 * releases the string reader that feeds the CsvReader.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Network;
using NLog;
using System;
using System.Linq;
using CsvHelper;
using CsvHelper.Configuration;
using System.IO;
using WELVALIA.Core.Users;

namespace WELVALIA.Core.Realms.Import
{
    internal class RealmImportCsvParser : IRealmImportParser, IDisposable
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The reader and csv are created together in the constructor. Only the reader is disposed
        /// in Dispose.
        /// </summary>
        TextReader reader;
        CsvReader csv;
        /// <summary>
        /// These are zero-based field positions. For the optional columns, -1 means the option was
        /// empty and the field is left as "".
        /// </summary>
        int userColumn;
        int phoneColumn;
        int emailColumn;
        int displaynameColumn;
        RealmImportOptions options;
        /// <summary>
        /// This starts as options.HasHeader. It stays true until GetNext has consumed and resolved
        /// the header row, which keeps that lookup to one time.
        /// </summary>
        bool checkHeader = true;

        public RealmImportCsvParser(string content, RealmImportOptions options)
        {
            reader = new StringReader(content);
            csv = new CsvReader(reader);
            checkHeader = options.HasHeader;
            // A row is skipped when every field is null or empty. For example, ",," with a comma
            // delimiter produces no record.
            csv.Configuration.ShouldSkipRecord = record => record.All(string.IsNullOrEmpty);
            csv.Configuration.HasHeaderRecord = checkHeader;
            csv.Configuration.Delimiter = options.Delimiter;
            if (!checkHeader)
            {
                Logger.Debug("Using column indexes (UserName: {0}, UserPhone: {1}, UserEmail: {2}, UserDisplayname: {3})",
                    options.UserNameColumn,
                    options.UserPhoneColumn,
                    options.UserEmailColumn,
                    options.UserDisplaynameColumn);
                // This runs outside GetNext's try block, so a non-numeric or empty UserNameColumn
                // throws FormatException straight from the constructor. The value is not
                // range-checked here; checkColumnIndex checks it against each row.
                userColumn = int.Parse(options.UserNameColumn);
                // An empty option turns into -1, so GetNext never reads that field.
                phoneColumn = string.IsNullOrEmpty(options.UserPhoneColumn) ? -1 : int.Parse(options.UserPhoneColumn);
                emailColumn = string.IsNullOrEmpty(options.UserEmailColumn) ? -1 : int.Parse(options.UserEmailColumn);
                displaynameColumn = string.IsNullOrEmpty(options.UserDisplaynameColumn) ? -1 : int.Parse(options.UserDisplaynameColumn);
            }
            //until its reset (after reading)
            this.options = options;
        }

        /// <summary>
        /// Returns false at the end of input. Missing optional columns come back as "". Every
        /// failure is rethrown as WelvaliaRealmImportException.
        /// </summary>
        public bool GetNext(out string user, out string phone, out string email, out string displayname)
        {
            user = "";
            phone = "";
            email = "";
            displayname = "";
            try
            {
                if (checkHeader)
                {
                    // The first Read loads the header row and ReadHeader adopts it as the header
                    // record. Empty input makes GetNext return false before any column lookup.
                    if (!csv.Read())
                        return false;
                    if (!csv.ReadHeader())
                        return false;

                    Logger.Debug("Parsing csv header");
                    // Array.IndexOf needs an exact, case-sensitive match with a header cell. If an
                    // optional column name matches no cell, its index is -1 and that field stays
                    // "".
                    userColumn = Array.IndexOf(csv.Context.HeaderRecord, options.UserNameColumn);
                    phoneColumn = string.IsNullOrEmpty(options.UserPhoneColumn) ? -1 : Array.IndexOf(csv.Context.HeaderRecord, options.UserPhoneColumn);
                    emailColumn = string.IsNullOrEmpty(options.UserEmailColumn) ? -1 : Array.IndexOf(csv.Context.HeaderRecord, options.UserEmailColumn);
                    displaynameColumn = string.IsNullOrEmpty(options.UserDisplaynameColumn) ? -1 : Array.IndexOf(csv.Context.HeaderRecord, options.UserDisplaynameColumn);
                    if (userColumn == -1)
                        throw new WelvaliaRealmImportException("Missing user name field");
                    checkHeader = false;
                }
                // This reads the next data row; in header mode, the row after the header. False
                // means the input is used up.
                if (!csv.Read())
                    return false;

                // An index equal to or greater than the row's field count throws. For example,
                // userColumn 3 on a three-field row reports "Invalid column index 4". An index of
                // -1 always passes.
                checkColumnIndex(userColumn);
                checkColumnIndex(phoneColumn);
                user = csv.GetField(userColumn);
                if (phoneColumn != -1)
                    phone = csv.GetField(phoneColumn);
                if (emailColumn != -1)
                    email = csv.GetField(emailColumn);
                if (displaynameColumn != -1)
                    displayname = csv.GetField(displaynameColumn);
                return true;
            }
            catch (Exception ex)
            {
                // Only the message is kept, so the original exception type and inner exception are
                // lost. A WelvaliaRealmImportException thrown above is wrapped again with the same
                // message.
                throw new WelvaliaRealmImportException(ex.Message);
            }
        }

        /// <summary>
        /// The message shows the index plus one, so it reads as a one-based column number.
        /// </summary>
        private void checkColumnIndex(int index)
        {
            if (index >= csv.Context.Record.Length)
                throw new WelvaliaRealmImportException("Invalid column index " + (index + 1));
        }

        public void Dispose()
        {
            if (reader != null)
                reader.Dispose();
        }
    }
}
