/*
 * Four steps numbered 0 to 3 in order, with Intro first.
 */
namespace CPRMeter.Enums
{
    public enum UpdateStateSteps
    {
        Intro = 0,
        StepOne = 1,
        StepTwo = 2,
        StepThree = 3
    }
}
