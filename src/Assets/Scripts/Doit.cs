/// <summary>
/// Holds one parsed command: event and command names, a wait flag and its parameters; both names
/// start empty.
/// </summary>
public class Doit
{
    public string eventname;
    public string commandname;
    public bool wait;
    public int skipscript;
    public Parameter[] parameter;
    public int numparameter;

    public Doit()
    {
        eventname = string.Empty;
        commandname = string.Empty;
    }
}
