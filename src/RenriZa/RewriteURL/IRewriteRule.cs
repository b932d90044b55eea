namespace RenriZa.RewriteURL
{
    /// <summary>
    /// What a rule tells the caller to do next: continue, stop or restart.
    /// </summary>
    public enum Processing
    {
        Continue,
        Stop,
        Restart
    }

    public interface IRewriteRule
    {
        string Name { get; }

        int Order { get; }

        Processing GetProcessingInstruction(RewriteContext context);

        bool IsMatch(RewriteContext context);
    }

    /// <summary>A rule that runs once per request before the ordered rules.</summary>
    public interface IStartupRewriteRule : IRewriteRule
    {
    }
}
