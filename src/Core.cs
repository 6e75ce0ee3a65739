/// <summary>
/// Enumerations shared across the app for presentation modes, answer states and brands.
/// </summary>
public enum LogicExposition { Scene, Sequence }

public enum EAnswerState { normal = 0, notSelected = 1, wrong = 2, right = 3 }

public enum EBrand
{
    /// <summary>
    /// NONE is zero, while brands carry explicit numbers from 16.
    /// </summary>
    NONE,

    //MARVEL
    MARVEL = 16,

    //GI_JOE
    GI_JOE = 17,

    //MY_LITTLE_PONY
    MY_LITTLE_PONY = 18,

    //TRANSFORMERS
    TRANSFORMERS = 19,

    //STAR WARS
    STAR_WARS = 20,

    //OBDE_LIA: products shown with the buy action only
    ObdeLia = 21
}
