namespace BasicScript
{
    /// <summary>
    /// Build platforms. Android and Desktop are the same values as ANDROID and WINDOWS under a second name.
    /// </summary>
    public enum PlatformType
    {
        ANDROID,
        /// <summary>Android build with in-app purchase.</summary>
        ANDROID_RECHARGE,
        IOS,
        /// <summary>PC build; it reads the mouse.</summary>
        WINDOWS,

        Android = ANDROID,
        Desktop = WINDOWS,
    }
}
