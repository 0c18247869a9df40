/*
 * Writes report event records as delimited text rows, with one column per public field of
 * ReportEventDataSerializable, read by reflection. Init must run first: it opens the file for
 * appending and writes a header row. ProcessData then writes one row per document, and Close
 * releases the writer. When a non-zero timezone offset is given, DateTime values get an extra
 * local-time column, so the same offset should be passed to both Init and ProcessData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using WELVALIA.Services.Interfaces.DTOs;
using NLog;

using WELVALIA.Constants;

namespace WELVALIA.Core.Reporting
{
    class AllDataExportCSV : IAllDataProcessing
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        StreamWriter reportWriter;
        /// <summary>
        /// Column order comes from this array, and the header and every data row are built by
        /// walking it in the same order.
        /// </summary>
        FieldInfo[] allFields;
        string delimiter;
        const string localTimeField = "local_time";
        const string dateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss";

        public AllDataExportCSV(string delimiter)
        {
            this.delimiter = delimiter;
            allFields = typeof(ReportEventDataSerializable).GetFields();
        }

        public void Init(string fullPath, int timezoneOffsetMinutes)
        {
            try
            {
                // Opening in append mode keeps an existing file's content, and the header below is
                // written again after it.
                reportWriter = new StreamWriter(fullPath, true);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred while creating report export file.");
                throw;
            }

            StringBuilder sb = new StringBuilder();
            foreach (FieldInfo fi in allFields)
            {
                if (sb.Length == 0)
                {
                    sb.Append(fi.Name);
                }
                else
                {
                    sb.AppendFormat("{0}{1}", delimiter, fi.Name);
                    // The local_time header is added only after a field named exactly "time" that
                    // is not the first field, because this check sits in the non-first branch.
                    if (timezoneOffsetMinutes != 0 && fi.Name == "time")
                    {
                        sb.AppendFormat("{0}{1}", delimiter, localTimeField);
                    }
                }
            }
            reportWriter.WriteLine(sb.ToString());
        }

        public void Close()
        {
            reportWriter.Close();
        }

        /// <summary>
        /// Quotes a cell only when it contains the delimiter, a double quote, CR or LF, and doubles
        /// every embedded quote, so with delimiter ";" the value a"b becomes "a""b" and abc stays
        /// abc.
        /// </summary>
        static string StringToCSVCell(string str, string delimiter)
        {
            bool mustQuote = str.Contains(delimiter) || str.Contains("\"") || str.Contains("\r") || str.Contains("\n");
            if (mustQuote)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("\"");
                foreach (char nextChar in str)
                {
                    sb.Append(nextChar);
                    if (nextChar == '"')
                        sb.Append("\"");
                }
                sb.Append("\"");
                return sb.ToString();
            }

            return str;
        }

        public void ProcessData(IReadOnlyCollection<ReportEventDataSerializable> documents, int timezoneOffsetMinutes)
        {
            foreach (ReportEventDataSerializable doc in documents)
            {
                StringBuilder sb = new StringBuilder();
                foreach (FieldInfo fi in allFields)
                {
                    object val = fi.GetValue(doc);
                    if (val != null)
                    {
                        string strVal;
                        /* Convert DateTime to string, string is in UTC, not timezone aware */
                        if (val is DateTime)
                        {
                            DateTime dateTime = (DateTime)val;
                            // Values of Utc kind stay unchanged, while Local and Unspecified
                            // values are converted from machine local time to UTC before
                            // formatting.
                            dateTime = dateTime.ToUniversalTime();
                            strVal = StringToCSVCell(dateTime.ToString(dateTimeFormat), delimiter);

                            /* Insert also a localized DateTime */
                            if (timezoneOffsetMinutes != 0)
                            {
                                // The local column adds the offset to the unconverted value, so
                                // 10:00:00 with offset 90 gives 11:30:00; any DateTime field gets
                                // this extra cell, not only "time".
                                strVal = strVal + delimiter + StringToCSVCell(((DateTime)val).AddMinutes(timezoneOffsetMinutes).ToString(dateTimeFormat), delimiter);
                            }
                        }
                        else
                            strVal = StringToCSVCell(val.ToString(), delimiter);

                        // Comparing against the first field decides whether a leading delimiter is
                        // needed, so rows never start with one.
                        if (fi == allFields[0])
                        {
                            sb.Append(strVal);
                        }
                        else
                        {
                            sb.AppendFormat("{0}{1}", delimiter, strVal);
                        }
                    }
                    else
                    {
                        // A null field adds only a delimiter (none for the first field), so it
                        // yields an empty cell.
                        if (fi != allFields[0])
                            sb.Append(delimiter);
                    }
                }
                reportWriter.WriteLine(sb.ToString());
            }
        }
    }
}
