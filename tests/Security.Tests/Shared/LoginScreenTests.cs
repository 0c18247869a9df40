/*
 * Checks the login screen side. ParamsFromUi reads the method and typed parameters from a JSON
 * request. ResultUtils decides from a StartTwoFactorResult whether the user passes without a
 * second factor, and which fields the screen receives.
 */
using WELVALIA.ExternalComponentCommon;
using WELVALIA.Services.Interfaces.ApiDTOs;
using Xunit;

namespace Security.Tests.Shared
{
    /// <summary>The login screen's requests and what the protected components let through.</summary>
    public class LoginScreenTests
    {
        [Fact]
        public void A_login_screen_request_gives_its_method_and_typed_parameters()
        {
            var request = new ParamsFromUi(@"{""method"":""Authenticate"",""parameters"":[{""name"":""otp"",""value"":""042917""},{""name"":""remember"",""value"":true}]}");

            Assert.Equal("Authenticate", request.GetMethod());
            Assert.Equal("042917", request.GetParam<string>("otp", null));
            // The JSON true of "remember" is read as bool; the default argument fixes the type
            // asked for.
            Assert.True(request.GetParam("remember", false));
            // An absent parameter gives back the default passed in.
            Assert.Equal("none", request.GetParam("missing", "none"));
        }

        [Theory]
        [InlineData(true, null, false, true)]    // whitelisted
        [InlineData(false, false, true, true)]   // a user without 2FA where such users may pass
        [InlineData(false, null, true, false)]   // 2FA state unknown counts as enabled
        [InlineData(false, false, false, false)] // users without 2FA may not pass
        public void Only_whitelisted_users_or_allowed_users_without_2FA_pass_without_a_second_factor(bool whitelisted, bool? twoFactor, bool allowNon2Fa, bool passes)
        {
            var result = new StartTwoFactorResult { Whitelisted = whitelisted, TwoFactorAuthEnabled = twoFactor };

            // In these rows a whitelisted user passes regardless of the other inputs. Otherwise
            // the user passes only when TwoFactorAuthEnabled is false (not null) and allowNon2Fa
            // is true.
            Assert.Equal(passes, ResultUtils.AllowsWithout2FA(result, allowNon2Fa));
        }

        [Fact]
        public void The_login_screen_gets_the_offline_cache_key_only_when_it_needs_one_and_never_the_push_challenge()
        {
            var result = new StartTwoFactorResult { TwoFactorAuthEnabled = true, PushChallengeId = "challenge", OfflineCacheKey = "cache-key" };

            // With the third argument false, the offline cache key is removed. With it true, the
            // key is kept, but the push challenge id is still removed.
            Assert.Null(ResultUtils.FilterForUi(result, false, false).OfflineCacheKey);
            var forOffline = ResultUtils.FilterForUi(result, false, true);
            Assert.Equal("cache-key", forOffline.OfflineCacheKey);
            Assert.Null(forOffline.PushChallengeId);
        }
    }
}
