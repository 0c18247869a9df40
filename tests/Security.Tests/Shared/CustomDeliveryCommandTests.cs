/*
 * Checks the command line used to deliver an OTP through a custom application. CommandSplitter
 * splits a command into arguments, and CommandProcessor fills the placeholders from the basic and
 * directory attribute providers and quotes each argument.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Command;
using Xunit;

namespace Security.Tests.Shared
{
    /// <summary>OTP delivery through a custom application: the command line and its placeholders.</summary>
    public class CustomDeliveryCommandTests
    {
        [Fact]
        public void A_command_splits_at_unquoted_spaces_and_a_doubled_quote_is_a_literal_quote()
        {
            // Runs of spaces produce no empty argument, and inside quotes each doubled quote reads
            // as one literal quote.
            Assert.Equal(new[] { @"C:\Program Files\send.exe", "a", "b c", "say \"hi\"" },
                CommandSplitter.Split(@"""C:\Program Files\send.exe""  a ""b c"" ""say """"hi""""""").ToArray());
        }

        [Fact]
        public void Whole_placeholder_arguments_are_filled_and_every_argument_is_quoted()
        {
            var basic = BasicAttributesProvider.Create_WithRealValues(MessageType.SendingOTP, "042917", "+420603123456", "alice", "alice@example.com", "Alice A");
            var directory = new AdAttributesProvider_CollectingOnly();

            var result = new CommandProcessor(basic, directory).Process(@"sms.exe [PHONE] ""[otp]"" x[OTP] [DISPLAYNAME] [mobile]");

            Assert.Equal("sms.exe", result.FileName);
            // Only arguments that are a whole placeholder are filled, in any letter case, so
            // "x[OTP]" stays as typed. [mobile], which the basic provider does not fill, becomes
            // an empty quoted argument and is recorded by the collecting directory provider.
            Assert.Equal(@"""+420603123456"" ""042917"" ""x[OTP]"" ""Alice A"" """"", result.Arguments);
            Assert.Equal(new[] { "mobile" }, directory.GetCollected().ToArray());
        }
    }
}
