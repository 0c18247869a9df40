/*
 * Turns the claims received from an identity provider into the claims to pass on. Translate first
 * removes a fixed set of claim types, then applies the rules in list order, and each rule builds a
 * new list from the output of the previous one. Rule type 0 adds or replaces a claim, 1 removes
 * one, 2 copies a value from one type to another, and any other type throws.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace WELVALIA.IdentityProvider.Config
{
    public static class ClaimsTranslator
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Matched by exact, case-sensitive comparison against the claim type.
        /// </summary>
        private static readonly string[] unwantedClaims = new string[]
        {
            "http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationmethod",
            "http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationinstant",
            "http://schemas.itfoxtec.com/ws/2014/02/identity/claims/saml2nameid",
            "http://schemas.itfoxtec.com/ws/2014/02/identity/claims/saml2sessionindex",
        };

        /// <summary>
        /// With null rules only the fixed filtering is done. Order matters: with Copy(email, name)
        /// followed by Remove(email), the result has a name claim holding the email value and no
        /// email claim, while the reverse order leaves name unchanged because Copy finds no email
        /// claim.
        /// </summary>
        public static List<Claim> Translate(IEnumerable<Claim> origClaims, List<IdentityProviderConfiguration_ClaimsTranslationRule> rules)
        {
            Logger.Trace("Translating claims");

            foreach (var claim in origClaims)
            {
                Logger.Trace("Original claim: {0} = {1}", claim.Type, claim.Value);
            }

            // origClaims is enumerated twice, once by the logging loop above and once here.
            var result = RemoveUnwantedClaims(origClaims);

            if (rules != null)
            {
                foreach (var rule in rules)
                {
                    result = ApplyRule(result, rule);
                }
            }

            foreach (var claim in result)
            {
                Logger.Trace("Result claim: {0} = {1}", claim.Type, claim.Value);
            }

            return result;
        }

        private static List<Claim> RemoveUnwantedClaims(IEnumerable<Claim> origClaims)
        {
            var result = new List<Claim>();

            foreach (var claim in origClaims)
            {
                if (unwantedClaims.Contains(claim.Type))
                {
                    Logger.Trace("Filtering out claim: {0}", claim.Type);
                    continue;
                }

                result.Add(claim);
            }

            return result;
        }

        private static List<Claim> ApplyRule(IEnumerable<Claim> origClaims, IdentityProviderConfiguration_ClaimsTranslationRule rule)
        {
            Logger.Trace("Applying rule: {0} [{1}]", rule.RuleType, string.Join(", ", rule.RuleParams));

            if (rule.RuleType == 0)
            {
                return ApplyRule_Add(origClaims, rule.RuleParams);
            }
            else if (rule.RuleType == 1)
            {
                return ApplyRule_Remove(origClaims, rule.RuleParams);
            }
            else if (rule.RuleType == 2)
            {
                return ApplyRule_Copy(origClaims, rule.RuleParams);
            }
            else
            {
                throw new Exception("Invalid rule type: " + rule.RuleType);
            }
        }

        /// <summary>
        /// Params are [type, value] and must have at least two entries. Every existing claim of
        /// that type is dropped and one new claim is appended at the end, so two "role" claims plus
        /// Add(role, x) leave a single role=x.
        /// </summary>
        private static List<Claim> ApplyRule_Add(IEnumerable<Claim> origClaims, List<string> ruleParams)
        {
            var type = ruleParams[0];
            var value = ruleParams[1];

            var result = new List<Claim>();

            foreach (var origClaim in origClaims)
            {
                if (origClaim.Type == type)
                {
                    Logger.Trace("This claim will be replaced: {0}={1}", origClaim.Type, origClaim.Value);
                }
                else
                {
                    result.Add(origClaim);
                }
            }

            var newClaim = new Claim(type, value);
            result.Add(newClaim);
            Logger.Trace("Claim was added: {0}={1}", newClaim.Type, newClaim.Value);

            return result;
        }

        /// <summary>
        /// Only the first param is used. All claims of that type are removed, and a type that is
        /// not present is only logged.
        /// </summary>
        private static List<Claim> ApplyRule_Remove(IEnumerable<Claim> origClaims, List<string> ruleParams)
        {
            var type = ruleParams[0];

            var result = new List<Claim>();
            var found = false;

            foreach (var origClaim in origClaims)
            {
                if (origClaim.Type == type)
                {
                    Logger.Trace("Claim was removed: {0}={1}", origClaim.Type, origClaim.Value);
                    found = true;
                }
                else
                {
                    result.Add(origClaim);
                }
            }

            if (!found)
            {
                Logger.Trace("Claim to remove was not found: {0}", type);
            }

            return result;
        }

        /// <summary>
        /// Params are [fromType, toType]. When several claims have fromType, the value of the last
        /// one is used. All toType claims are replaced by one claim with that value. If fromType is
        /// absent, the claims are kept as they are.
        /// </summary>
        private static List<Claim> ApplyRule_Copy(IEnumerable<Claim> origClaims, List<string> ruleParams)
        {
            var fromType = ruleParams[0];
            var toType = ruleParams[1];

            var result = new List<Claim>();
            string value = null;

            foreach (var origClaim in origClaims)
            {
                if (origClaim.Type == fromType)
                {
                    value = origClaim.Value;
                }
            }

            // A Claim cannot have a null value, so null here means that no claim of fromType was
            // seen.
            if (value != null)
            {
                // When fromType equals toType, the source claim is itself replaced, so the claim
                // moves to the end of the list with the last value found.
                foreach (var origClaim in origClaims)
                {
                    if (origClaim.Type == toType)
                    {
                        Logger.Trace("This claim will be replaced: {0}={1}", origClaim.Type, origClaim.Value);
                    }
                    else
                    {
                        result.Add(origClaim);
                    }
                }

                var newClaim = new Claim(toType, value);
                result.Add(newClaim);
                Logger.Trace("Claim was added: {0}={1}", newClaim.Type, newClaim.Value);
            }
            else
            {
                Logger.Trace("Claim to copy from was not found: {0}", fromType);
                result.AddRange(origClaims);
            }

            return result;
        }
    }
}
