/*
 * Exposes a phone number and user name, and looks up other named values by name.
 */
namespace WELVALIA.Core.Messaging
{
    using System;

    public interface IAdUserInfoHelper
    {
        string PhoneNumber
        {
            get;
        }

        string UserName
        {
            get;
        }

        bool GetValue(string name, ref String value);
    }
}
