namespace NP3D
{
    /// <summary>
    /// The part of an object under a point. Names that mean the same part are the same value.
    /// </summary>
    public enum HitPoints
    {
        HP_None = 0,
        HP_NoWhere = HP_None,
        none = HP_None,
        HP_ObjectBody,
        HP_Object = HP_ObjectBody,
        HP_Fitting = HP_ObjectBody,
        HP_Label,
        label = HP_Label,
        HP_ConnP,
        HP_TopLeft,
        HP_TopRight,
        HP_BotRight,
        HP_BotLeft
    }
}
