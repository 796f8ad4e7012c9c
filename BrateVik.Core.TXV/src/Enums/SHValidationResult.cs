/*
 * Lists the possible outcomes of a superheat check as enum members with integer values, each
 * paired through EnumMember with a kebab-case string. Serializers that honor EnumMember, such as
 * DataContractSerializer, write and read those strings instead of the member names. Renaming a C#
 * member therefore keeps the wire form, while editing a Value string changes it. The numbers are
 * set explicitly, so stored or cast integers stay the same if members are reordered.
 */
using System.Runtime.Serialization;

namespace BrateVik.Core.TXV.Enums
{
    /// <summary>
    /// Enum for all possible superheat validation results.
    /// </summary>
    public enum SHValidationResult
    {
        /// <summary>
        /// At -1 this is not the default value: default(SHValidationResult) and an unset field are
        /// OneOfParametersNull, which is 0.
        /// </summary>
        [EnumMember(Value = "unknown")]
        Unknown = -1,

        [EnumMember(Value = "one-of-parameters-null")]
        OneOfParametersNull = 0,

        [EnumMember(Value = "negative-sh-error")]
        NegativeSHError = 1,

        [EnumMember(Value = "negative-recommended-sh-error")]
        NegativeRecommendedSHError = 2,

        [EnumMember(Value = "not-normal-sh-target-error")]
        NotNormalSHTargetError = 3,

        [EnumMember(Value = "sh-below-2-error")]
        SHBelow2Error = 4,

        [EnumMember(Value = "sh-above-20-error")]
        SHAbove20Error = 5,

        [EnumMember(Value = "unexpected-sh-error")]
        UnexpectedSHError = 6,

        [EnumMember(Value = "measurement-unchanged")]
        MeasurementUnchanged = 7,

        [EnumMember(Value = "negative-sensitivity")]
        NegativeSensitivity = 8,

        [EnumMember(Value = "unexpected-sensitivity-change")]
        UnexpectedSensitivityChange = 9,

        [EnumMember(Value = "sensitivity-change-too-large")]
        SensitivityChangeTooLarge = 10,

        [EnumMember(Value = "dt1-above-design")]
        DT1AboveDesign = 11,

        [EnumMember(Value = "sh-too-low-error")]
        SHTooLowError = 12,

        [EnumMember(Value = "sh-ratio-too-low-error")]
        SHRatioTooLowError = 13,

        [EnumMember(Value = "room-temp-too-high-error")]
        RoomTempTooHighError = 14,

        [EnumMember(Value = "room-temp-too-low-error")]
        RoomTempTooLowError = 15,

        [EnumMember(Value = "high-sensitivity-error")]
        HighSensitivityError = 16,

        [EnumMember(Value = "low-sensitivity-error")]
        LowSensitivityError = 17,

        /// <summary>
        /// Numbered 99, not 18, so it sits apart from the error codes 0 to 17, and integer casts
        /// must use 99.
        /// </summary>
        [EnumMember(Value = "correct-input")]
        CorrectInput = 99
    }
}
