/*
 * Holds one session's display and audio settings, each with a default: all three click buttons
 * recorded and coloured red, green and blue, a yellow mouse path, the camera picture at the bottom
 * right at full opacity, both volumes at 1 and an arrow cursor.
 */
using System.Drawing;

namespace UsabilityStudio.Data_Classes
{
    /// <summary>
    /// The settings of one session: camera picture, mouse clicks and way, volumes.
    /// </summary>
    public class CursorType
    {
        /// <summary>
        /// Members have fixed numbers, so a value cast to int keeps its meaning if members are
        /// reordered.
        /// </summary>
        public enum PictureCorner
        {
            TopLeft = 0,
            TopRight = 1,
            BottomLeft = 2,
            BottomRight = 3,
        }

        public enum CursorStyle
        {
            Arrow = 0,
            Circle = 1,
        }

        public int id { set; get; }
        public double camPreviewOpacity { set; get; } = 1;
        public bool clickLeftButton { set; get; } = true;
        public bool clickMiddleButton { set; get; } = true;
        public bool clickRightButton { set; get; } = true;
        public Color colorLeftClicks { set; get; } = Color.Red;
        public Color colorMiddleClicks { set; get; } = Color.Green;
        public Color colorRightClicks { set; get; } = Color.Blue;
        public bool showMouseWay { set; get; } = true;
        public Color colorMouseWay { set; get; } = Color.Yellow;
        public PictureCorner layout { set; get; } = PictureCorner.BottomRight;
        public float volume1Value { set; get; } = 1;
        public float volume2Value { set; get; } = 1;
        public CursorStyle cursorType { set; get; } = CursorStyle.Arrow;

        public CursorType()
        {
        }

        /// <summary>
        /// Copies all 14 properties; Color and the enums are value types, so later changes to the
        /// copy leave the source alone. A property added to the class must be added here too, or
        /// copies get its default.
        /// </summary>
        public CursorType(CursorType other)
        {
            id = other.id;
            camPreviewOpacity = other.camPreviewOpacity;
            clickLeftButton = other.clickLeftButton;
            clickMiddleButton = other.clickMiddleButton;
            clickRightButton = other.clickRightButton;
            colorLeftClicks = other.colorLeftClicks;
            colorMiddleClicks = other.colorMiddleClicks;
            colorRightClicks = other.colorRightClicks;
            showMouseWay = other.showMouseWay;
            colorMouseWay = other.colorMouseWay;
            layout = other.layout;
            volume1Value = other.volume1Value;
            volume2Value = other.volume2Value;
            cursorType = other.cursorType;
        }
    }
}
