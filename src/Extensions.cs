/*
 * Maps a file extension to the image key of a file-tree node and holds the extension lists of each
 * supported Office application. SetImageForExtension and GetImageForExtension test the same
 * private lists in the same order and stop at the first list that holds the extension. Where lists
 * overlap, the order of the checks, not the lists alone, decides the key. Matching uses
 * List.Contains, which is exact and case-sensitive, so ".XLS" or an extension without its leading
 * dot falls through to "Default". Neither method reads the five public lists of supported formats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Box.GlobalLibrary
{
    /// <summary>
    /// This class has the Supported file types of Box for office Add-in and Also sets the icon according to the file type.
    /// </summary>
    public class Extensions
    {
        /// <summary>
        /// Sets the image for each file type.
        /// </summary>
        /// <param name="fileExtension">Extension of the file to be set.</param>
        /// <param name="node">Ref of the Node (which is created when receiving the online box content).</param>
          public static void SetImageForExtension(string fileExtension, ServerExplorerNode node)
       {
           // An extension in several lists gets the key of the first list tested: ".xls" is in
           // both XlsImageFormats and XlsxImageFormats and gets "Xls", while ".xlsx" only matches
           // the second test and gets "Xlsx". Moving a branch changes these results.
           if (XlsImageFormats.Contains(fileExtension))
           {
               // ImageKey and SelectedImageKey name images in the ImageList of the TreeView that
               // holds the node; setting both to the same key keeps the icon unchanged when the
               // node is selected.
               node.ImageKey = "Xls";
               node.SelectedImageKey = "Xls";
           }
           else if (XlsxImageFormats.Contains(fileExtension))
           {
               node.ImageKey = "Xlsx";
               node.SelectedImageKey = "Xlsx";
           }
           else if (PptImageFormats.Contains(fileExtension))
           {
               node.ImageKey = "Ppt";
               node.SelectedImageKey = "Ppt";
           }
           else if (PptxImageFormats.Contains(fileExtension))
           {
               node.ImageKey = "Pptx";
               node.SelectedImageKey = "Pptx";

           }
           else if (MppImageFormats.Contains(fileExtension))
           {
               node.ImageKey = "Mpp";
               node.SelectedImageKey = "Mpp";
           }
           else if (MppxImageFormats.Contains(fileExtension))
           {
               node.ImageKey = "Mppx";
               node.SelectedImageKey = "Mppx";
           }
           else if (VsdImageFormats.Contains(fileExtension))
           {
               node.ImageKey = "Vsd";
               node.SelectedImageKey = "Vsd";
           }
           else if (VsdxImageFormats.Contains(fileExtension))
           {
               node.ImageKey = "Vsdx";
               node.SelectedImageKey = "Vsdx";
           }
           else if (DocImageFormats.Contains(fileExtension))
           {
               // ".txt" is in both DocImageFormats and DocxImageFormats, so this earlier branch
               // gives it "Doc".
               node.ImageKey = "Doc";
               node.SelectedImageKey = "Doc";
           }
           else if (DocxImageFormats.Contains(fileExtension))
           {
               node.ImageKey = "Docx";
               node.SelectedImageKey = "Docx";
           }
           else if(HtmlImageFormats.Contains(fileExtension))
           {
               // ".mht" and ".mhtml" are also in DocxImageFormats, which is tested first, so only
               // ".htm" and ".html" reach the "Html" key.
               node.ImageKey = "Html";
               node.SelectedImageKey = "Html";
           }
           else if (PdfImageFormats.Contains(fileExtension))
           {
               node.ImageKey = "Pdf";
               node.SelectedImageKey = "Pdf";
           }
           else if (ZipImageFormats.Contains(fileExtension))
           {
               node.ImageKey = "Zip";
               node.SelectedImageKey = "Zip";
           }
           else if (RarImageFormats.Contains(fileExtension))
           {
               node.ImageKey = "Rar";
               node.SelectedImageKey = "Rar";
           }
           else if (JpgImageFormats.Contains(fileExtension))
           {
               node.ImageKey = "Jpg";
               node.SelectedImageKey = "jpg";
           }
           else
           {
               // Any extension not in the lists ends here, as do a null value and a differently
               // cased extension such as ".PDF".
               node.ImageKey = "Default";
               node.SelectedImageKey = "Default";
           }
       }
       /// <summary>
       /// Gets the image for the given file type.
       /// </summary>
         public static string GetImageForExtension(string fileExtension)
         {
             // Returns the key that SetImageForExtension would put in ImageKey, using the same
             // order of checks; the two chains give matching results only while a change to one is
             // made to the other as well.
             if (XlsImageFormats.Contains(fileExtension))
             {
                 return "Xls";
             }
             else if (XlsxImageFormats.Contains(fileExtension))
             {
                 return "Xlsx";
             }
             else if (PptImageFormats.Contains(fileExtension))
             {
                 return "Ppt";
             }
             else if (PptxImageFormats.Contains(fileExtension))
             {
                 return "Pptx";

             }
             else if (MppImageFormats.Contains(fileExtension))
             {
                 return "Mpp";
             }
             else if (MppxImageFormats.Contains(fileExtension))
             {
                 return "Mppx";
             }
             else if (VsdImageFormats.Contains(fileExtension))
             {
                 return "Vsd";
             }
             else if (VsdxImageFormats.Contains(fileExtension))
             {
                 return "Vsdx";
             }
             else if (DocImageFormats.Contains(fileExtension))
             {
                 return "Doc";
             }
             else if (DocxImageFormats.Contains(fileExtension))
             {
                 return "Docx";
             }
             else if (HtmlImageFormats.Contains(fileExtension))
             {
                 return "Html";
             }
             else if (PdfImageFormats.Contains(fileExtension))
             {
                 return "Pdf";
             }
             else if (ZipImageFormats.Contains(fileExtension))
             {
                 return "Zip";
             }
             else if (RarImageFormats.Contains(fileExtension))
             {
                 return "Rar";
             }
             else if (JpgImageFormats.Contains(fileExtension))
             {
                 return "Jpg";
             }
             // Uses the same fallback as SetImageForExtension: unmatched, null or differently
             // cased extensions give "Default".
             return "Default";    
         }
        /// <summary>
        /// Public static lists, so code elsewhere can read or change them and every user of the
        /// class sees the change; entries keep the leading dot and are lower case.
        /// </summary>
        public static List<string> WordSupportedFormats = new List<string>() { ".doc", ".docm", ".docx", ".dot", ".dotx", ".dotm", ".mht", ".rtf", ".txt", ".htm", ".html", ".xml", ".mhtml", ".txt", ".odt" };
        public static List<string> ExcelSupportedFormats = new List<string>() { ".xls", ".xlsx", ".xlsm", ".xlsb", ".xltx", ".xltm", ".xlt", ".xlam", ".xla", ".xlw", ".csv", ".ods" };
        public static List<string> PowerpointSupportedFormats = new List<string>() { ".ppt", ".pptx", ".pptm", ".pps", ".ppsx", ".ppsm", ".ppam", ".potx", ".ppa", ".mht", ".mhtml", ".odp", ".pot", ".potm" };
        public static List<string> VisioSupportedFormats = new List<string>() { ".vsd", ".vsdx", ".vdx", ".vss", ".vst", ".vtx", ".vsw", ".vdw" };
        public static List<string> ProjectSupportedFormats = new List<string>() { ".mpp", ".mppx", ".mpd", ".mpt", ".mpw" };
        /// <summary>
        /// These private lists serve only the two image methods and overlap, for example ".ppt" is
        /// in both PptImageFormats and PptxImageFormats; the branch order above decides which key
        /// wins.
        /// </summary>
        private static List<string> XlsImageFormats = new List<string>() { ".xls", ".ods" };
        private static List<string> XlsxImageFormats = new List<string>() { ".xls", ".xlsx", ".xlsm", ".xlsb", ".xltx", ".xltm", ".xlt", ".xlam", ".xla", ".xlw", ".csv" };
        private static List<string> PptImageFormats = new List<string>() { ".ppt", ".odp" };
        private static List<string> PptxImageFormats = new List<string>() { ".ppt", ".pptx", ".pptm", ".pps", ".ppsx", ".ppsm", ".ppam", ".potx", ".ppa", ".pot", ".potm" };
        /// <summary>
        /// ".mpp" and ".vsd" also appear in both the old-format and the new-format lists, and they
        /// get "Mpp" and "Vsd" because those lists are tested first.
        /// </summary>
        private static List<string> MppImageFormats = new List<string>() { ".mpp" };
        private static List<string> MppxImageFormats = new List<string>() { ".mpp", ".mppx", ".mpd", ".mpt", ".mpw" };
        private static List<string> VsdImageFormats = new List<string>() { ".vsd" };
        private static List<string> VsdxImageFormats = new List<string>() { ".vsd", ".vsdx", ".vdx", ".vss", ".vst", ".vtx", ".vsw", ".vdw" };
        private static List<string> DocImageFormats = new List<string>() { ".doc", ".txt", ".odt" };
        private static List<string> DocxImageFormats = new List<string>() { ".docm", ".docx", ".dot", ".dotx", ".dotm", ".mht", ".rtf", ".xml", ".mhtml", ".txt" };
        private static List<string> HtmlImageFormats = new List<string>() { ".mht", ".mhtml", ".htm", ".html" };
        private static List<string> PdfImageFormats = new List<string>() { ".pdf" };
        private static List<string> ZipImageFormats = new List<string>() { ".zip", ".7zip"};
        private static List<string> RarImageFormats = new List<string>() { ".rar"};
        /// <summary>
        /// Four raster image extensions share the single "Jpg" key.
        /// </summary>
        private static List<string> JpgImageFormats = new List<string>() { ".jpg",".gif",".bmp",".png" };
    }
}
