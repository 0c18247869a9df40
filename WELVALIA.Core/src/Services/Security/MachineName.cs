/*
 * Represents a machine name with an optional qualifier that describes how it is reached, and
 * formats it for display. CreateText also enforces consistency between DescriptionType and
 * DescriptionName, and throws instead of producing text when the two disagree.
 */
using System;
using System.Linq;
using System.Text;

namespace WELVALIA.Core.Services.Security
{
    public class MachineName
    {
        public string Name { get; set; }
        public MachineNameDescriptionType DescriptionType { get; set; }
        public string DescriptionName { get; set; }
        /// <summary>
        /// Name "PC1" with RUNNING_AS and DescriptionName "svc" gives "PC1 (running as svc)". With
        /// AUTHENTICATION_SERVER_COMPUTER it gives "PC1 (Authentication Server computer)" and
        /// DescriptionName is not used.
        /// </summary>
        public string CreateText()
        {
            var sb = new StringBuilder();
            sb.Append(this.Name);
            if (this.DescriptionType != MachineNameDescriptionType.NONE)
            {
                sb.Append(' ');
                sb.Append('(');
                bool appendDescriptionName = false;
                switch (this.DescriptionType)
                {
                    case MachineNameDescriptionType.RUNNING_AS:
                        sb.Append("running as");
                        appendDescriptionName = true;
                        break;
                    case MachineNameDescriptionType.INVITED_BY:
                        sb.Append("invited by");
                        appendDescriptionName = true;
                        break;
                    case MachineNameDescriptionType.AUTHENTICATION_SERVER_COMPUTER:
                        sb.Append("Authentication Server computer");
                        break;
                    case MachineNameDescriptionType.USING_API:
                        sb.Append("using API");
                        appendDescriptionName = true;
                        break;
                    default:
                        throw new Exception("Unhandled description type: " + this.DescriptionType.ToString());
                }
                if (appendDescriptionName)
                {
                    // Qualifiers that take a name require one, so a null DescriptionName throws
                    // instead of printing an empty qualifier.
                    if (this.DescriptionName == null)
                    {
                        throw new Exception("description name is null");
                    }
                    sb.Append(' ');
                    sb.Append(this.DescriptionName);
                }
                sb.Append(')');
            }
            else
            {
                // With NONE, a non-null DescriptionName counts as inconsistent and throws.
                if (this.DescriptionName != null)
                {
                    throw new Exception("Description type is not none, but description name is not null");
                }
            }
            return sb.ToString();
        }
    }
}
