// Does the engine's part: creates the components and delivers OnEnable and OnClick to them.
class Program
{
    static void Main()
    {
        new HTTP().SendMessage("OnEnable");
        new PSNLoginWindowScript().SendMessage("OnClick");
    }
}
