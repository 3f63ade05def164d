/*
 * Fixed layout sizes for diagram nodes: action boxes, their spacing, group borders and static
 * blocks.
 */
namespace Global.PMDiagramNodes
{
    public class DiagramConstants
    {
        public const int ActionWidth = 166;
        public const int ActionHeight = 48;
        public const int ActionMargin = 4;
        public const int ActionGroupBorder = 10;
        public const int StaticBlockSize = 80;
    }
}
