/*
 * Builds a fixed informational notice about the reporting engine the installer sets up. The
 * outcome is always Info. The text ends with a colon that leads into the link exposed through
 * HyperLinkInText.
 */
using System;
using System.Text;
using WELVALIA.Installer.Shared.Tasks;

namespace WELVALIA.Installer.Shared.Prerequisites
{
	public class ElasticsearchInfoPrereq : PrerequisiteBase
	{
		public override string Title
		{
			get { return "Reporting Engine"; }
		}

		/// <summary>
		/// This property can only be set from outside. When true, one extra sentence is inserted
		/// saying the engine must be configured in the Web Console after installation.
		/// </summary>
		public bool ShowExtraInfoText { private get; set; } = false;

		public override Uri HyperLinkInText
		{
			get { return new Uri("https://www.elastic.co/guide/en/elasticsearch/reference/7.17/important-settings.html#heap-size-settings"); }
		}

		protected override ResultWrapper ExecuteInternal()
		{
			var message = new StringBuilder();

			message.Append("SOLVEREN Secure Authentication will install Elasticsearch - a third party search and analytics engine used for reporting. ");
			message.Append("You can install it directly on the same computer where the Authentication Server is or on a separate one. ");

			if (ShowExtraInfoText)
			{
				message.Append("However you will have to configure Elasticsearch via Web Console after installation. ");
			}

			message.Append("It is also possible to install and manage it manually with configuring the Authentication Server to access it. ");

			message.Append("When installing Elasticsearch via this installer it is preconfigured to permanently reserve 2GB of operational memory.");

			message.Append(" For setting different heap size after installation use this article:");

			return Info(message.ToString());
		}
	}
}
