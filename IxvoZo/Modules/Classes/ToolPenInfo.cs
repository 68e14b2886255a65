/*
 * Holds pen thickness, pen colour index and eraser thickness for the drawing tools, and maps the
 * colour index to a shared palette of nine colours.
 */
using System.Windows.Media;

namespace IxvoZo.Modules.Classes
{
    /// <summary>
    /// 부가기능 보유 데이터
    /// </summary>
    public class ToolPenInfo
    {
        public double penThickness { get; set; }
        public int penColorIndex { get; set; }
        public double eraserThickness { get; set; }

        // 칼라 목록
        public static Color[] colorArray = { Colors.Black, Colors.White, Color.FromArgb(255, 169, 169, 169), Color.FromArgb(255, 0, 255, 60), Color.FromArgb(255, 0, 162, 255),
            Color.FromArgb(255, 255, 0, 0), Color.FromArgb(255, 125, 255, 158), Color.FromArgb(255, 0, 240, 255), Color.FromArgb(255, 255, 103, 171) };

        public ToolPenInfo()
        {
            penThickness = 2;
            // Index 5 selects full red (255, 0, 0) in colorArray.
            penColorIndex = 5;
            eraserThickness = 45; // 지우개 크기
        }

        public Color GetCurrentColorValue()
        {
            // Indexes outside 0 to 8 throw IndexOutOfRangeException.
            return colorArray[penColorIndex];
        }
    }
}
