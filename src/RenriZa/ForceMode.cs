/*
 * Display modes a request can be forced into, plus an internal run-or-describe switch.
 */
namespace RenriZa
{
    public enum ForceMode
    {
        None,
        SL,
        NoSL,
        Html,
        Mobile,
        Tablet,
        Studio,
        StudioH,
        StudioS
    }

    internal enum RunType
    {
        Run,
        Describe
    }
}
