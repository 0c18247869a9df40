/*
 * Evaluates a phone number string into a result. The fixer extends the checker, so every fixer can
 * also evaluate, and it returns a corrected number string.
 */
using System.ComponentModel.DataAnnotations;
using PhoneNumbers;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;

namespace WELVALIA.Core.PhoneNumber
{
    public interface IPhoneNumberChecker
    {
        PhoneNumberResult EvaluateNumber(string numberString);
    }
    public interface IPhoneNumberFixer : IPhoneNumberChecker
    {
        string FixNumber(string numberString);
    }
}
