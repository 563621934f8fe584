namespace JalneLia
{
    public enum StoreFile
    {
        ReportUSER,
        SalesmanUSER,
        ConsumerUSER,
        SpecificACCT,
        SpecificPROD,
        UserField,
        InvoiceType,
        ExpenseType
    }

    public enum ActionType
    {
        A,E,D
    }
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
