/*
 * Declares an enum with two duration choices: days or minutes.
 */
namespace Licensing
{
    enum DurationUnit
    {
        /// <summary>
        /// Value 0, so default(DurationUnit) is this member.
        /// </summary>
        Trial_Days,
        Runtime_Minutes
    }

}
