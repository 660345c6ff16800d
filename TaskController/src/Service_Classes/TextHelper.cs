/*
 * Holds a private _L helper that returns its text unchanged.
 */
namespace TaskController.Service_Classes
{
    public static class TextHelper   //定义_L()方法
    {
        private static string _L(string text)
        {
            return text;
        }
    }
}
