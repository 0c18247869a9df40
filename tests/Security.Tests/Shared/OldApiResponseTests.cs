/*
 * Checks the old API's error response. Serialized with DataContractJsonSerializer, an
 * ErrorResponse carries the error code's string value and a message that is not null.
 * GetEnumFromStringValue reads code strings back to ErrorEnum members and throws ArgumentException
 * for an unknown code.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using WELVALIA.Services.Interfaces.ApiDTOsOld;
using WELVALIA.Services.Interfaces.ApiEnumsOld;
using WELVALIA.Services.Interfaces.StringEnums;
using Xunit;

namespace Security.Tests.Shared
{
    public class OldApiResponseTests
    {
        [Fact]
        public void ErrorResponse_goes_out_with_the_error_code_text_and_a_friendly_message()
        {
            var serializer = new DataContractJsonSerializer(typeof(ErrorResponse));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, new ErrorResponse(ErrorEnum.UserNotFound));
                var json = Encoding.UTF8.GetString(stream.ToArray());

                Assert.Contains("\"error\":\"ERROR_USER_NOT_FOUND\"", json);
                // The ErrorResponse constructor has to fill error_message from the code, since a
                // null message would serialize as this literal.
                Assert.DoesNotContain("\"error_message\":null", json);
            }
        }

        [Fact]
        public void Error_codes_read_back_to_their_members_and_unknown_codes_are_refused()
        {
            Assert.Equal(ErrorEnum.InsufficientSmsCredits, "ERROR_INSUFFICIENT_SMS_CREDITS".GetEnumFromStringValue<ErrorEnum>());
            Assert.Throws<System.ArgumentException>(() => "ERROR_SOMETHING_ELSE".GetEnumFromStringValue<ErrorEnum>());
        }
    }
}
