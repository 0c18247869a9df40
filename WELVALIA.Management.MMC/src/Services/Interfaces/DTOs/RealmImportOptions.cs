/*
 * Controls how a user file is imported into a realm: file type, whether the first CSV line is a
 * header, whether existing users are overwritten, the delimiter, and which columns hold name,
 * phone, email and display name.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System;
using System.ComponentModel.DataAnnotations;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract]
	public class RealmImportOptions
	{
		[DataMember]
		[Description("File type. Possible values: 0 - CSV, 1 - LDF.")]
		public RealmImportFileType Type { get; set; }

		[DataMember]
		[Description("If the first line in CSV is the header (column names). If true, UserNameColumn and UserPhoneColumn are column names from the header. Otherwise, they are indexes of the columns.")]
		public bool HasHeader { get; set; }

		[DataMember]
		[Description("Automatically overwrite users which already exist. If false, ends with an error if the user already exists.")]
		public bool Overwrite { get; set; }

		[DataMember]
		[Description("CSV column delimiter.")]
		public string Delimiter { get; set; }

		/// <summary>
		/// All four column fields are strings in both modes. With HasHeader true, a value such as
		/// "Phone" names a header column. With HasHeader false, the same field holds a column index
		/// written as text, for example "2".
		/// </summary>
		[DataMember]
		[Description("User name column name or column index (according to HasHeader option).")]
		public string UserNameColumn { get; set; }

		[DataMember]
		[Description("Phone number column name or column index (according to HasHeader option).")]
		public string UserPhoneColumn { get; set; }

		[DataMember]
		[Description("Email column name or column index (according to HasHeader option).")]
		public string UserEmailColumn { get; set; }

		[DataMember]
		[Description("Display name column name or column index (according to HasHeader option).")]
		public string UserDisplaynameColumn { get; set; }
	}
}
