// Does the engine's part: creates the components and delivers Start and OnClick to them.
class Program
{
    static void Main()
    {
        new HTTP().SendMessage("Start");
        new PSNLoginWindowScript().SendMessage("OnClick");
    }
}
