namespace UsabilityStudio.Data_Classes
{
    public class Preferences
    {
        /// <summary>
        /// The settings a session gets when it has none.
        /// </summary>
        public CursorType defaultSessionSettings { set; get; } = new CursorType();
    }
}
