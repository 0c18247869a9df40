/*
 * Checks that a type 2 rule, whose first parameter department names a claim the input lacks,
 * returns the same claim types in the same order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using WELVALIA.IdentityProvider.Config;
using WELVALIA.Services.Interfaces.ApiDTOs;
using Xunit;

namespace IdentityProvider.Tests
{
    public class ClaimsTranslatorTests
    {
        [Fact]
        public void CopyRuleWithoutItsSourceClaimKeepsTheClaims()
        {
            var claims = new[] { new Claim(ClaimTypes.NameIdentifier, "alice"), new Claim(ClaimTypes.Email, "alice@example.com") };
            var rule = new IdentityProviderConfiguration_ClaimsTranslationRule { RuleType = 2, RuleParams = new List<string> { "department", ClaimTypes.Name } };

            var result = ClaimsTranslator.Translate(claims, new List<IdentityProviderConfiguration_ClaimsTranslationRule> { rule });

            // Assert.Equal on sequences compares order and count, so no claim was added or
            // dropped.
            Assert.Equal(new[] { ClaimTypes.NameIdentifier, ClaimTypes.Email }, result.Select(c => c.Type));
        }
    }
}
