// Stand-in for NetOffice's Office and PowerPoint enums: the members that the add-in and the
// host use, with Office's values.
namespace NetOffice.OfficeApi.Enums
{
    public enum MsoTriState { msoTrue = -1, msoFalse = 0 }
    public enum MsoTextOrientation { msoTextOrientationHorizontal = 1 }
    public enum MsoShapeType { msoAutoShape = 1, msoPicture = 13, msoPlaceholder = 14, msoTextBox = 17 }
    public enum MsoAutoShapeType { msoShapeRectangle = 1 }
}

namespace NetOffice.PowerPointApi.Enums
{
    public enum PpAutoSize { ppAutoSizeNone = 0, ppAutoSizeShapeToFitText = 1 }
    public enum PpParagraphAlignment { ppAlignLeft = 1, ppAlignCenter = 2 }
    public enum PpPlaceholderType { ppPlaceholderTitle = 1, ppPlaceholderBody = 2 }
    public enum PpSelectionType { ppSelectionNone = 0, ppSelectionSlides = 1 }
    public enum PpSlideLayout { ppLayoutBlank = 12 }
    public enum PpSlideShowState { ppSlideShowRunning = 1, ppSlideShowBlackScreen = 3, ppSlideShowDone = 5 }
}
