/// <summary>
/// The UI's controller, whose static members the world-space UI (SeekBar, FloatingWindow, MessageBox) imports
/// with "using static UIController"; they use none of them yet. Global, as those files name it so.
/// </summary>
public static class UIController
{
}
