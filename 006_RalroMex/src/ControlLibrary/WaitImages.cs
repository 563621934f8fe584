/*
 * Names the choices of waiting animation, from None to various animated indicator styles.
 */
namespace ControlLibrary
{
    public enum WaitImages
    {
        None,
        Cube,
        Gear,
        ThreeDiBar,
        MovingSquare,
        FacebookWait,
        FadingBalls,
        AnimatedCircle,
        AnimatedEllipse,
        AnimatedTrapezoid,
        LoopingCircle,
        TurningIndicator,
        SwitchingCircle
    }
}
