public static class PRIBERENPlatform
{
    /// <summary>
    /// A sign-in answer. The activity answers with the value's name; no answer is NOT_LOGGED_IN.
    /// </summary>
    public enum RESULT
    {
        NOT_LOGGED_IN,
        SUCCESS,
    }
}
