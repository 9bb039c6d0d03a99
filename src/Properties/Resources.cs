/*
 * Serves the program's images as static read-only properties. Each property calls Blank on every
 * read, so every access returns a new 16 by 16 Bitmap, separate from those of other reads, which
 * the caller may dispose without affecting anyone else.
 */
using System.Drawing;

namespace EldeTec.Properties
{
    /// <summary>
    /// The program's images. The artwork is not part of this source: each one is a blank,
    /// transparent placeholder, made anew on every read as a resource manager would.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The size comes from here, not from the names: those ending in _256 also yield 16 by 16
        /// images.
        /// </summary>
        static Bitmap Blank()
        {
            return new Bitmap(16, 16);
        }

        /// <summary>
        /// Each read allocates again, so code that draws often should read a property once into a
        /// local rather than on every paint.
        /// </summary>
        internal static Bitmap Arrow_256 { get { return Blank(); } }
        internal static Bitmap Arrow_Grey_256 { get { return Blank(); } }
        internal static Bitmap Arrow_PaleGrey_256 { get { return Blank(); } }
        internal static Bitmap Bell_256 { get { return Blank(); } }
        internal static Bitmap Bell_Grey_256 { get { return Blank(); } }
        internal static Bitmap Bell_PaleGrey_256 { get { return Blank(); } }
        /// <summary>
        /// Assigning one of these to a control's Image hands that control its own Bitmap; no other
        /// holder shares it.
        /// </summary>
        internal static Bitmap BlockCheckbox16 { get { return Blank(); } }
        internal static Bitmap BlueHand16_bright { get { return Blank(); } }
        internal static Bitmap BulletTaskGrey { get { return Blank(); } }
        internal static Bitmap Bullet_Blue_Chevron_256 { get { return Blank(); } }
        internal static Bitmap Bullet_Blue_Minus_256 { get { return Blank(); } }
        internal static Bitmap Bullet_Blue_Normal_256 { get { return Blank(); } }
        internal static Bitmap Bullet_Blue_Plus_256 { get { return Blank(); } }
        internal static Bitmap Bullet_Gray_Normal_256 { get { return Blank(); } }
        internal static Bitmap Burn16_bright { get { return Blank(); } }
        internal static Bitmap Calendar_256 { get { return Blank(); } }
        internal static Bitmap Cancel_256 { get { return Blank(); } }
        internal static Bitmap Checked_Checkbox_256 { get { return Blank(); } }
        internal static Bitmap Checkmark_256 { get { return Blank(); } }
        internal static Bitmap Clock_256 { get { return Blank(); } }
        internal static Bitmap ColdCheckbox16 { get { return Blank(); } }
        internal static Bitmap Context16_bright { get { return Blank(); } }
        internal static Bitmap Copy { get { return Blank(); } }
        internal static Bitmap Cut { get { return Blank(); } }
        internal static Bitmap Date16_bright { get { return Blank(); } }
        internal static Bitmap Digger_256 { get { return Blank(); } }
        internal static Bitmap Doc_Edit16_bright { get { return Blank(); } }
        internal static Bitmap DoubleRight_256 { get { return Blank(); } }
        /// <summary>
        /// Read on every access like the rest, so this image is not kept between reads either.
        /// </summary>
        internal static Bitmap EldeTec256 { get { return Blank(); } }
        internal static Bitmap EldeTec_Splash_3 { get { return Blank(); } }
        internal static Bitmap EmptyDoc16 { get { return Blank(); } }
        internal static Bitmap Erase_256 { get { return Blank(); } }
        internal static Bitmap ErrorX_256 { get { return Blank(); } }
        internal static Bitmap Error_256 { get { return Blank(); } }
        internal static Bitmap FilterBullet16_bright { get { return Blank(); } }
        internal static Bitmap Flag_Red16_bright { get { return Blank(); } }
        internal static Bitmap Folder16_bright { get { return Blank(); } }
        internal static Bitmap Folder_256 { get { return Blank(); } }
        internal static Bitmap Forward_256 { get { return Blank(); } }
        internal static Bitmap Glyph16Ascending { get { return Blank(); } }
        internal static Bitmap Glyph16Descending { get { return Blank(); } }
        internal static Bitmap Goal_256 { get { return Blank(); } }
        internal static Bitmap GreenWhiteCheckbox16 { get { return Blank(); } }
        internal static Bitmap GreyDoc { get { return Blank(); } }
        internal static Bitmap Heart16_bright { get { return Blank(); } }
        internal static Bitmap Heart_256 { get { return Blank(); } }
        internal static Bitmap High_Priority_256 { get { return Blank(); } }
        internal static Bitmap Home16_bright { get { return Blank(); } }
        internal static Bitmap Home_256 { get { return Blank(); } }
        internal static Bitmap HotCheckbox16_bright { get { return Blank(); } }
        internal static Bitmap Info_256 { get { return Blank(); } }
        internal static Bitmap ItalicHS { get { return Blank(); } }
        internal static Bitmap List_BulletsHS { get { return Blank(); } }
        internal static Bitmap List_NumberedHS { get { return Blank(); } }
        internal static Bitmap Location_256 { get { return Blank(); } }
        internal static Bitmap ManAtWork16_bright { get { return Blank(); } }
        internal static Bitmap Note_256 { get { return Blank(); } }
        internal static Bitmap Note_Gray_256 { get { return Blank(); } }
        internal static Bitmap Note_PaleGrey_256 { get { return Blank(); } }
        internal static Bitmap Paste { get { return Blank(); } }
        internal static Bitmap Plus_Gray_256 { get { return Blank(); } }
        internal static Bitmap RadioActive_256 { get { return Blank(); } }
        internal static Bitmap Regenerate_256 { get { return Blank(); } }
        internal static Bitmap Repeat_256 { get { return Blank(); } }
        internal static Bitmap Repeat_Grey_256 { get { return Blank(); } }
        internal static Bitmap Repeat_PaleGrey_256 { get { return Blank(); } }
        internal static Bitmap Right16_bright { get { return Blank(); } }
        internal static Bitmap Save_256 { get { return Blank(); } }
        internal static Bitmap Star16_bright { get { return Blank(); } }
        internal static Bitmap Star_Filled_256 { get { return Blank(); } }
        internal static Bitmap Star_Grey_256 { get { return Blank(); } }
        internal static Bitmap Star_PaleGrey_256 { get { return Blank(); } }
        internal static Bitmap Subtask1_16 { get { return Blank(); } }
        internal static Bitmap Tag_256 { get { return Blank(); } }
        internal static Bitmap Talk16_bright { get { return Blank(); } }
        internal static Bitmap Temperature_256 { get { return Blank(); } }
        internal static Bitmap Time { get { return Blank(); } }
        internal static Bitmap Unchecked_Checkbox_256 { get { return Blank(); } }
        internal static Bitmap Worker_256 { get { return Blank(); } }
        /// <summary>
        /// The lower-case name is the one callers must use; no property exists under another
        /// spelling.
        /// </summary>
        internal static Bitmap boldhs { get { return Blank(); } }
    }
}
