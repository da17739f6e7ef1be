/*
 * Builds an .xlsx workbook with NPOI's XSSF model from the report pages listed in the main window.
 * Sheet 0 redraws the cover page's images and text boxes at their canvas positions. Every later
 * entry of lstImgList gets its own sheet. For each report page the thermal file is opened in a new
 * IRPictureBoxLibrary, and its header and parameter blocks are copied into fields. The Insert
 * methods then append sections from top to bottom, each writing at RowCount and advancing it. All
 * work on WPF controls runs inside Dispatcher.Invoke, so CreatExcel can be called from a worker
 * thread while progressDelegate reports pages done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.Versioning;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IRImageView;
using IRImageView.DrawIRObj;
using IRMeterLibrary;
using NPOI;
using NPOI.HSSF.Util;
using NPOI.SS.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using HorizontalAlignment = NPOI.SS.UserModel.HorizontalAlignment;
using VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment;
using Image = System.Windows.Controls.Image;

namespace TelmeRa
{
	public class ExcelWriter
	{
		/// <summary>
		/// Receives the pages finished so far and the total count of lstImgList, which includes the
		/// cover entry.
		/// </summary>
		public delegate void ProgressDelegate(int currentPage, int countPage);

		/// <summary>
		/// Height in points of every plain row: the blank spacer rows and the table rows.
		/// </summary>
		private float RowHeight = 14.25f;

		/// <summary>
		/// Column widths in character units for columns 0 to 10; the table loops also use Length
		/// (11) as the number of cells to create per row.
		/// </summary>
		private float[] arrColWidth = new float[11]
		{
			8f, 7.125f, 7.125f, 14.25f, 7.125f, 7.125f, 10f, 7.125f, 7.125f, 10f,
			10f
		};

		/// <summary>
		/// Picture box of the page being exported; CreatExcel replaces it for each page, and the
		/// Insert methods read images, temperatures and measurement objects from it.
		/// </summary>
		public IRPictureBoxLibrary irbox;

		public string Path;

		/// <summary>
		/// The three blocks below are copied from irbox for the current page before any Insert
		/// method runs, and InsertTableInfo reads them.
		/// </summary>
		private IR160struct._IR_Para_Setup IRParaSetup;

		private IR160struct.IR_Header_t IRHeader;

		private IR160struct.File_Para_t FilePara;

		private IWorkbook workbook;

		private ISheet sheet;

		/// <summary>
		/// Index of the next free row on the current sheet; reset to 0 for each page sheet and
		/// advanced by every Insert method.
		/// </summary>
		private int RowCount;

		/// <summary>
		/// Label texts for the table cells and the cover sheet name; they are static, so setting
		/// them affects every ExcelWriter.
		/// </summary>
		public static string strFileName = "";

		public static string strSaveDate = "";

		public static string strSaveHour = "";

		public static string strMaxTemp = "";

		public static string strMinTemp = "";

		public static string strEmis = "";

		public static string strAmbient = "";

		public static string strRefTemp = "";

		public static string strHum = "";

		public static string strDistance = "";

		public static string strNo = "";

		public static string strAvgTemp = "";

		public static string strComment = "";

		public static string strCover = "";

		/// <summary>
		/// Cell styles are created once per workbook in CreatExcel and shared by all sheets, so
		/// they must exist before any Insert method is called.
		/// </summary>
		private ICellStyle centerStyle;

		private ICellStyle centerGrey;

		private ICellStyle leftStyle;

		public ProgressDelegate progressDelegate;

		/// <summary>
		/// Writes the whole report to SavePath. The cover goes on sheet 0 and each report page on a
		/// following sheet; the workbook is serialised only once, after all pages are built. On any
		/// exception the stream and the open image are closed, a final progress call is made, and
		/// the message is shown instead of rethrown.
		/// </summary>
		public void CreatExcel(MainWindow mainWindow, string SavePath)
		{
			FileStream fileStream = null;
			try
			{
				// FileMode.Create truncates any existing file at SavePath before the workbook is
				// built.
				fileStream = new FileStream(SavePath, FileMode.Create);
				workbook = new XSSFWorkbook();
				// Core and extended document properties are overwritten with empty values.
				POIXMLProperties properties = (workbook as XSSFWorkbook).GetProperties();
				properties.CoreProperties.Creator = "";
				properties.ExtendedProperties.props.AddNewProperties().Application = "";
				// leftStyle has no border; it holds the free comment text next to its grey label.
				leftStyle = workbook.CreateCellStyle();
				leftStyle.Alignment = HorizontalAlignment.Left;
				leftStyle.VerticalAlignment = VerticalAlignment.Center;
				IFont leftFont = workbook.CreateFont();
				leftFont.FontHeightInPoints = 10.0;
				leftStyle.SetFont(leftFont);
				// centerStyle draws a thin border on all four sides; tables apply it to every
				// cell, including cells hidden inside merged regions, so the merged block shows a
				// full outline.
				centerStyle = workbook.CreateCellStyle();
				centerStyle.Alignment = HorizontalAlignment.Center;
				centerStyle.VerticalAlignment = VerticalAlignment.Center;
				centerStyle.BorderBottom = BorderStyle.Thin;
				centerStyle.BorderLeft = BorderStyle.Thin;
				centerStyle.BorderRight = BorderStyle.Thin;
				centerStyle.BorderTop = BorderStyle.Thin;
				IFont centerFont = workbook.CreateFont();
				centerFont.FontHeightInPoints = 10.0;
				centerStyle.SetFont(centerFont);
				// centerGrey is centerStyle plus a solid 25 percent grey fill, used for label
				// cells.
				centerGrey = workbook.CreateCellStyle();
				centerGrey.Alignment = HorizontalAlignment.Center;
				centerGrey.VerticalAlignment = VerticalAlignment.Center;
				centerGrey.BorderBottom = BorderStyle.Thin;
				centerGrey.BorderLeft = BorderStyle.Thin;
				centerGrey.BorderRight = BorderStyle.Thin;
				centerGrey.BorderTop = BorderStyle.Thin;
				centerGrey.FillForegroundColor = IndexedColors.Grey25Percent.Index;
				centerGrey.FillPattern = FillPattern.SolidForeground;
				IFont greyFont = workbook.CreateFont();
				greyFont.FontHeightInPoints = 10.0;
				centerGrey.SetFont(greyFont);
				// Invoke is synchronous, so the cover sheet is complete before the page loop
				// starts.
				mainWindow.Dispatcher.Invoke(delegate
				{
					// Entry 0 of lstImgList is taken as the cover; the cast yields null if that
					// page is not a PageCover.
					PageCover pageCover = mainWindow.pagelist.PageContentList[mainWindow.pagelist.lstImgList[0]] as PageCover;
					// Attaching an unparented cover to btnView makes it take part in layout; an
					// element that has never been laid out reports ActualWidth and ActualHeight of
					// 0, which would give zero-sized pictures.
					if (VisualTreeHelper.GetParent(pageCover) == null)
					{
						mainWindow.btnView.Content = pageCover;
					}
					PDFCover pDFCover = new PDFCover();
					IEnumerator<WPFDesigner.DesignerComponent> enumerator = pageCover.designer.GetEnumerator();
					// Only content whose runtime type is exactly Image or TextBox is exported;
					// subclasses and other controls are skipped.
					while (enumerator.MoveNext())
					{
						object content = enumerator.Current.Content;
						Type type = content.GetType();
						if (type == typeof(Image))
						{
							ImageObj imageObj = new ImageObj();
							Image image = content as Image;
							// Position comes from the attached Canvas.Left and Canvas.Top values,
							// in the same units as the page coordinates that InsertImage maps onto
							// cells.
							imageObj.X = (double)image.GetValue(Canvas.LeftProperty);
							imageObj.Y = (double)image.GetValue(Canvas.TopProperty);
							imageObj.Height = image.ActualHeight;
							imageObj.Width = image.ActualWidth;
							imageObj.Image = Common.ImageSourceToImage(image.Source) as Bitmap;
							pDFCover.ObjCollect.Add(imageObj);
						}
						if (type == typeof(global::System.Windows.Controls.TextBox))
						{
							// Text boxes are rasterised to a bitmap and stored as ImageObj, so
							// they reach the sheet as pictures rather than editable text.
							ImageObj textBoxImage = new ImageObj();
							global::System.Windows.Controls.TextBox textBox = content as global::System.Windows.Controls.TextBox;
							textBoxImage.X = (double)textBox.GetValue(Canvas.LeftProperty);
							textBoxImage.Y = (double)textBox.GetValue(Canvas.TopProperty);
							textBoxImage.Height = textBox.ActualHeight;
							textBoxImage.Width = textBox.ActualWidth;
							textBoxImage.Image = Common.ImageSourceToImage(Common.ConvertToBitmapSource(textBox)) as Bitmap;
							pDFCover.ObjCollect.Add(textBoxImage);
						}
					}
					// The cover sheet is created first, so the index 0 used in SetSheetName refers
					// to it.
					sheet = workbook.CreateSheet();
					workbook.SetSheetName(0, strCover);
					foreach (object item in pDFCover.ObjCollect)
					{
						// Items are told apart by exact runtime type; each goes to the InsertImage
						// or InsertText overload that matches it.
						if (item.GetType() == typeof(ImageObj))
						{
							ImageObj imageObj = item as ImageObj;
							InsertImage(imageObj.Image, (int)imageObj.Width, (int)imageObj.Height, (int)imageObj.X, (int)imageObj.Y);
						}
						if (item.GetType() == typeof(TextBoxObj))
						{
							TextBoxObj textBoxObj = item as TextBoxObj;
							InsertText(textBoxObj, (int)textBoxObj.Width, (int)textBoxObj.Height, (int)textBoxObj.X, (int)textBoxObj.Y);
						}
					}
					if (progressDelegate != null)
					{
						// Reports the cover as page 1 of the total entry count.
						progressDelegate(1, mainWindow.pagelist.lstImgList.Count);
					}
				});
				// pageNum counts reports for progress; it starts at 1 again here, so with a cover
				// plus two pages the calls are (1,3) for the cover, then (1,3), (2,3), and finally
				// (3,3) after writing.
				int pageNum = 1;
				// Starts at 1 because entry 0 is the cover.
				for (int i = 1; i < mainWindow.pagelist.lstImgList.Count; i++)
				{
					// Each page sheet starts writing at row 0.
					RowCount = 0;
					// The lambda captures i; this is correct only because Invoke blocks until the
					// delegate has run, before the loop advances i.
					mainWindow.Dispatcher.Invoke(delegate
					{
						PageRpt2 pageRpt = null;
						string path = mainWindow.pagelist.lstImgList[i].Path;
						// A fixed 600 by 600 box with pen width 2 sets the size and line weight of
						// the overlays that GetIRDrawImage renders.
						irbox = new IRPictureBoxLibrary();
						irbox.Width = 600;
						irbox.Height = 600;
						irbox.PenLineWidth = 2;
						irbox.OpenImage(path);
						irbox.ShowIrObjType = IRObjShowType.RealIR;
						irbox.ImageShowType = (int)ImageType.IR;
						// Uses the page the user edited if one exists; otherwise a new PageRpt2 is
						// built from the path, and its check boxes decide which sections appear.
						if (mainWindow.pagelist.PageContentList.ContainsKey(mainWindow.pagelist.lstImgList[i]))
						{
							pageRpt = (mainWindow.pagelist.PageContentList[mainWindow.pagelist.lstImgList[i]] as PageRpt2);
						}
						else
						{
							pageRpt = new PageRpt2(mainWindow.pagelist.lstImgList[i].Path);
						}
						// These copies must be set before InsertTableInfo, which formats
						// emissivity, ambient, reflected temperature, humidity and distance from
						// them.
						IRParaSetup = irbox.IRImageLibrary.IrParaSetupAll();
						IRHeader = irbox.IRImageLibrary.IRHeader;
						FilePara = irbox.IRImageLibrary.FilePara;
						sheet = workbook.CreateSheet();
						// SetColumnWidth takes 1/256 of a character width; for example (8 + 0.63)
						// * 256 = 2209.28, which truncates to 2209.
						for (int j = 0; j < arrColWidth.Length; j++)
						{
							sheet.SetColumnWidth(j, (int)((arrColWidth[j] + 0.63) * 256.0));
						}
						// Two blank rows at the top of each page sheet, so content starts at row
						// 2.
						sheet.CreateRow(RowCount++).HeightInPoints = RowHeight;
						sheet.CreateRow(RowCount++).HeightInPoints = RowHeight;
						bool showIR = false;
						bool showVis = false;
						bool showFuse = false;
						// A null IsChecked counts as unchecked.
						if (pageRpt.chk_IR.IsChecked ?? false)
						{
							showIR = true;
						}
						if (pageRpt.chk_VL.IsChecked ?? false)
						{
							showVis = true;
						}
						if (pageRpt.chk_Fuse.IsChecked ?? false)
						{
							showFuse = true;
						}
						// Section order on the sheet is images, information table, comment, then
						// measurement table; each call continues from the RowCount the previous
						// one left.
						InsertImage(showIR, showVis, showFuse);
						if (pageRpt.chk_INF.IsChecked ?? false)
						{
							InsertTableInfo(path);
						}
						if (pageRpt.chk_Comment.IsChecked ?? false)
						{
							string comment = "";
							IEnumerator<WPFDesigner.DesignerComponent> enumerator = pageRpt.designer.GetEnumerator();
							while (enumerator.MoveNext())
							{
								object content = enumerator.Current.Content;
								// Elements are matched by the name PART_COMMENT and then cast to
								// CommentControl. InsertComment runs once per match, each time
								// with all the text gathered so far.
								if ((content as FrameworkElement).Name == "PART_COMMENT")
								{
									CommentControl commentControl = content as CommentControl;
									comment += commentControl.txtComment.Text.Trim();
									InsertComment(comment);
								}
							}
						}
						if (pageRpt.chk_Data.IsChecked ?? false)
						{
							InsertTableObject();
						}
						if (progressDelegate != null)
						{
							progressDelegate(pageNum, mainWindow.pagelist.lstImgList.Count);
						}
						// Closes the page's image before the next page opens a new irbox.
						irbox.CloseImage();
					});
					// Pauses the calling thread for 10 ms between page dispatches.
					Thread.Sleep(10);
					pageNum++;
				}
				// The workbook is written in a single pass only after every sheet is built;
				// nothing reaches the file before this.
				workbook.Write(fileStream);
				if (progressDelegate != null)
				{
					progressDelegate(mainWindow.pagelist.lstImgList.Count, mainWindow.pagelist.lstImgList.Count);
				}
				// Closed only on the success path here; the catch block closes it on failure.
				fileStream.Close();
			}
			catch (Exception ex)
			{
				// The file created at SavePath stays on disk with whatever was written before the
				// failure.
				if (fileStream != null)
					fileStream.Close();
				// CloseImage touches the picture box, so it is sent to the UI thread like the
				// other irbox calls.
				if (irbox != null)
					mainWindow.Dispatcher.Invoke(delegate { irbox.CloseImage(); });
				// Sends a final count equal to the total, so a progress display sees completion
				// even on failure.
				if (progressDelegate != null)
				{
					progressDelegate(mainWindow.pagelist.lstImgList.Count, mainWindow.pagelist.lstImgList.Count);
				}
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Renders IR, visible and fused views of the current irbox image and places the selected
		/// ones side by side in one tall row at RowCount. All three views are rendered whatever the
		/// flags are; the flags only decide which are placed. Pictures are packed from the left,
		/// six columns apart: with IR off and the other two on, the visible view lands at column 0
		/// and the fused view at column 6.
		/// </summary>
		public void InsertImage(bool showIR, bool showVis, bool showFuse)
		{
			// An unrecognised unit string leaves irbox's current temperature type unchanged.
			switch (Common.TempUnit)
			{
			case "°C":
				irbox.IrTempType = TempType.TempC;
				break;
			case "K":
				irbox.IrTempType = TempType.TempK;
				break;
			case "°F":
				irbox.IrTempType = TempType.TempF;
				break;
			}
			irbox.ShowTemp = Common.ShowTemp;
			irbox.ShowDefaulGlobal = true;
			irbox.ShowRectMaxTemp = Common.ShowMaxTemp;
			irbox.ShowRectMinTemp = Common.ShowMinTemp;
			// Offsets inside a cell are given to CreateAnchor as multiples of this value; for
			// example, 9 * 14300 = 128700.
			int anchorOffset = 14300;
			irbox.ImageShowType = (int)ImageType.IR;
			irbox.ShowIrObjType = IRObjShowType.RealIR;
			// Each view is drawn with GetIRDrawImage, cloned, then cut to the IrImage width and
			// height, so every picture has the thermal image's pixel size.
			Bitmap irBitmap = Common.CutIRImage((Bitmap)irbox.GetIRDrawImage().Clone(), irbox.IrImage.Width, irbox.IrImage.Height);
			Bitmap visBitmap = null;
			// The visible view exists only when the file carries a visible image; otherwise
			// visBitmap stays null.
			if (irbox.VisibleImage != null)
			{
				visBitmap = (Bitmap)irbox.VisibleImage.Clone();
				irbox.ImageShowType = (int)ImageType.VISIBLE;
				irbox.ShowIrObjType = IRObjShowType.RealNocolor;
				visBitmap = Common.CutIRImage((Bitmap)irbox.GetIRDrawImage().Clone(), irbox.IrImage.Width, irbox.IrImage.Height);
			}
			// The fused view blends at transparency 125 on a white background with uncoloured
			// overlays; these settings stay on irbox after this call.
			irbox.ImageShowType = (int)ImageType.SYNTHESIS;
			irbox.ShowIrObjType = IRObjShowType.RealNocolor;
			irbox.IrTransparency = 125;
			irbox.BackColor = global::System.Drawing.Color.White;
			Bitmap fuseBitmap = Common.CutIRImage((Bitmap)irbox.GetIRDrawImage().Clone(), irbox.IrImage.Width, irbox.IrImage.Height);
			IRow iRow = null;
			int imageCount = 0;
			imageCount += ((!showIR) ? 0 : 1);
			imageCount += ((!showVis) ? 0 : 1);
			imageCount += ((!showFuse) ? 0 : 1);
			// Only when some picture is selected is a 200-point row created and merged into
			// six-column blocks; a third block is merged only when all three are chosen.
			if (imageCount > 0)
			{
				iRow = sheet.CreateRow(RowCount);
				iRow.HeightInPoints = 200f;
				sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 0, 5));
				sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 6, 11));
				if (imageCount == 3)
				{
					sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 12, 17));
				}
			}
			int column = 0;
			if (showIR)
			{
				byte[] data = ImageToByte(irBitmap);
				int irPictureIndex = workbook.AddPicture(data, PictureType.PNG);
				IDrawing iDrawing = sheet.CreateDrawingPatriarch();
				// The IR picture is offset 128700 units in both x and y from the top-left corner
				// of its first cell and spans five columns of this one row.
				IClientAnchor iClientAnchor = iDrawing.CreateAnchor(9 * anchorOffset, 9 * anchorOffset, 0, 0, column, RowCount, column + 5, RowCount + 1);
				iClientAnchor.AnchorType = AnchorType.MoveDontResize;
				IPicture iPicture = iDrawing.CreatePicture(iClientAnchor, irPictureIndex);
				// Scale in x is the image's aspect ratio divided by a fixed divisor, with y at
				// 1.0; for example, a 384 by 288 image gives 1.3333 / 1.3965 ≈ 0.955.
				double irScale = (double)irBitmap.Width / irBitmap.Height / 1.3965087281795512;
				iPicture.Resize(irScale, 1.0);
				column += 6;
			}
			// The column advances by 6 even when no visible image exists, so the fused picture
			// keeps its slot and a gap is left.
			if (showVis)
			{
				byte[] visData = null;
				if (irbox.VisibleImage != null)
				{
					visData = ImageToByte(visBitmap);
				}
				int visPictureIndex = 0;
				if (visData != null)
				{
					visPictureIndex = workbook.AddPicture(visData, PictureType.PNG);
					IDrawing iDrawing2 = sheet.CreateDrawingPatriarch();
					IClientAnchor iClientAnchor2 = iDrawing2.CreateAnchor(0, 9 * anchorOffset, 0, 0, column, RowCount, column + 5, RowCount + 1);
					iClientAnchor2.AnchorType = AnchorType.MoveAndResize;
					IPicture iPicture2 = iDrawing2.CreatePicture(iClientAnchor2, visPictureIndex);
					// Same aspect-ratio scaling as the IR picture, but with a different divisor
					// and no x offset.
					double visScale = (double)visBitmap.Width / visBitmap.Height / 1.4638403990024937;
					iPicture2.Resize(visScale, 1.0);
				}
				column += 6;
			}
			if (showFuse)
			{
				byte[] fuseData = ImageToByte(fuseBitmap);
				int fusePictureIndex = 0;
				if (fuseData != null)
				{
					fusePictureIndex = workbook.AddPicture(fuseData, PictureType.PNG);
					IDrawing iDrawing3 = sheet.CreateDrawingPatriarch();
					IClientAnchor iClientAnchor3 = iDrawing3.CreateAnchor(0, 9 * anchorOffset, 0, 0, column, RowCount, column + 5, RowCount + 1);
					iClientAnchor3.AnchorType = AnchorType.MoveAndResize;
					IPicture iPicture3 = iDrawing3.CreatePicture(iClientAnchor3, fusePictureIndex);
					double fuseScale = (double)fuseBitmap.Width / fuseBitmap.Height / 1.4638403990024937;
					iPicture3.Resize(fuseScale, 1.0);
				}
			}
			// Moves past the picture row and adds one blank spacer row; nothing is added when no
			// picture was selected.
			if (imageCount > 0)
			{
				RowCount++;
				sheet.CreateRow(RowCount++).HeightInPoints = RowHeight;
			}
		}

		/// <summary>
		/// Places a cover bitmap by mapping page coordinates onto a grid of 11 columns across 595
		/// units and 55 rows across 842 units. For example, x = 300 gives 300 * 11 / 595 = 5.546,
		/// so col 5; the remaining 0.546 * 1.9 * 28.35 ≈ 29.4 becomes dx 29, which is then
		/// multiplied by 14300 in the anchor.
		/// </summary>
		private void InsertImage(Bitmap bitmap, int w, int h, int x, int y)
		{
			int columnCount = 11;
			int rowCountPerPage = 55;
			double pageWidth = 595.0;
			double pageHeight = 842.0;
			int anchorOffset = 14300;
			int col = (int)((double)x * columnCount / pageWidth);
			int row = (int)((double)y * rowCountPerPage / pageHeight);
			// The fractional part of the grid position becomes the offset within the cell; dy uses
			// 0.48 instead of 1.9.
			int dx = (int)(((double)x * columnCount / pageWidth - col) * 1.9 * 28.35);
			int dy = (int)(((double)y * rowCountPerPage / pageHeight - row) * 0.48 * 28.35);
			// Spans are rounded up, so any width or height above 0 covers at least one cell.
			int colSpan = (int)Math.Ceiling((double)w * columnCount / pageWidth);
			int rowSpan = (int)Math.Ceiling((double)h * rowCountPerPage / pageHeight);
			byte[] data = ImageToByte(bitmap);
			int pictureIndex = workbook.AddPicture(data, PictureType.PNG);
			IDrawing iDrawing = sheet.CreateDrawingPatriarch();
			IClientAnchor iClientAnchor = iDrawing.CreateAnchor(dx * anchorOffset, dy * anchorOffset, dx * anchorOffset, dy * anchorOffset, col, row, col + colSpan, row + rowSpan);
			iClientAnchor.AnchorType = AnchorType.MoveAndResize;
			IPicture iPicture = iDrawing.CreatePicture(iClientAnchor, pictureIndex);
			// Resize(1.0) recomputes the lower-right corner from the picture's own size while
			// keeping the upper-left cell and offsets, so the colSpan and rowSpan corner is
			// replaced.
			iPicture.Resize(1.0);
		}

		/// <summary>
		/// Places a cover text item as an editable drawing text box, using the same page-to-cell
		/// mapping as the bitmap overload. The text box gets a white fill and one font built from
		/// the item's size, name and styles.
		/// </summary>
		private void InsertText(TextBoxObj TextObj, int w, int h, int x, int y)
		{
			int columnCount = 11;
			int rowCountPerPage = 55;
			double pageWidth = 595.0;
			double pageHeight = 842.0;
			int anchorOffset = 14300;
			int col = (int)((double)x * columnCount / pageWidth);
			int row = (int)((double)y * rowCountPerPage / pageHeight);
			int dx = (int)(((double)x * columnCount / pageWidth - col) * 1.9 * 28.35);
			int dy = (int)(((double)y * rowCountPerPage / pageHeight - row) * 0.48 * 28.35);
			int colSpan = (int)Math.Ceiling((double)w * columnCount / pageWidth);
			int rowSpan = (int)Math.Ceiling((double)h * rowCountPerPage / pageHeight);
			IDrawing iDrawing = sheet.CreateDrawingPatriarch();
			IClientAnchor iClientAnchor = iDrawing.CreateAnchor(dx * anchorOffset, dy * anchorOffset, dx * anchorOffset, dy * anchorOffset, col, row, col + colSpan, row + rowSpan);
			// The cast requires the XSSF drawing, which holds because CreatExcel always builds an
			// XSSFWorkbook.
			XSSFTextBox xSSFTextBox = (iDrawing as XSSFDrawing).CreateTextbox(iClientAnchor);
			XSSFRichTextString xSSFRichTextString = new XSSFRichTextString(TextObj.Text);
			global::System.Drawing.Color white = global::System.Drawing.Color.White;
			xSSFTextBox.SetFillColor(white.R, white.G, white.B);
			IFont iFont = workbook.CreateFont();
			iFont.FontHeightInPoints = TextObj.FontSize;
			iFont.FontName = TextObj.FontName;
			// Each style flag only turns a property on; the new font's defaults cover the false
			// case.
			if (TextObj.IsBold)
			{
				iFont.IsBold = true;
			}
			if (TextObj.IsItalic)
			{
				iFont.IsItalic = true;
			}
			if (TextObj.IsUnderLine)
			{
				iFont.Underline = FontUnderlineType.Single;
			}
			// One font is applied to the whole string, so the text box has a single style.
			xSSFRichTextString.ApplyFont(iFont);
			xSSFTextBox.SetText(xSSFRichTextString);
			// Only the first paragraph is aligned, and values other than 0, 1 and 2 keep the
			// default alignment.
			switch (TextObj.HorizontalAlignment)
			{
			case 0:
				xSSFTextBox.TextParagraphs[0].TextAlign = TextAlign.LEFT;
				break;
			case 1:
				xSSFTextBox.TextParagraphs[0].TextAlign = TextAlign.CENTER;
				break;
			case 2:
				xSSFTextBox.TextParagraphs[0].TextAlign = TextAlign.RIGHT;
				break;
			}
		}

		/// <summary>
		/// Writes one row with the grey comment label in column 0 and the text unmerged in column
		/// 1, then a blank spacer row; RowCount advances by 2.
		/// </summary>
		public void InsertComment(string comment)
		{
			IRow iRow = sheet.CreateRow(RowCount);
			iRow.HeightInPoints = RowHeight;
			iRow.CreateCell(0).SetCellValue(strComment);
			iRow.GetCell(0).CellStyle = centerGrey;
			iRow.CreateCell(1).SetCellValue(comment);
			iRow.GetCell(1).CellStyle = leftStyle;
			RowCount++;
			sheet.CreateRow(RowCount++).HeightInPoints = RowHeight;
		}

		/// <summary>
		/// Writes five rows of label and value pairs in four merged two-column blocks (labels in
		/// 0-1 and 4-5, values in 2-3 and 6-7), then a spacer row, advancing RowCount by 6. Values
		/// come from the fields CreatExcel copied from irbox for this page.
		/// </summary>
		public void InsertTableInfo(string path)
		{
			IRow iRow = sheet.CreateRow(RowCount);
			iRow.HeightInPoints = RowHeight;
			// All eight cells are created and bordered first, so merged blocks show their outline
			// even where no value is written.
			for (int i = 0; i < 8; i++)
			{
				iRow.CreateCell(i);
				iRow.Cells[i].CellStyle = centerStyle;
			}
			iRow.CreateCell(0).SetCellValue(strFileName);
			iRow.GetCell(0).CellStyle = centerGrey;
			// Keeps the text after the last backslash; a path without one is used whole.
			string fileName = path.Split('\\')[path.Split('\\').Length - 1];
			iRow.CreateCell(2).SetCellValue(fileName);
			iRow.GetCell(2).CellStyle = centerStyle;
			iRow.CreateCell(4).SetCellValue(strEmis);
			iRow.GetCell(4).CellStyle = centerGrey;
			// The stored emissivity is divided by 100; for example, 95 becomes "0.95".
			iRow.CreateCell(6).SetCellValue($"{IRHeader.Emiss / 100f}");
			iRow.GetCell(6).CellStyle = centerStyle;
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 0, 1));
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 2, 3));
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 4, 5));
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 6, 7));
			RowCount++;
			iRow = sheet.CreateRow(RowCount);
			iRow.HeightInPoints = RowHeight;
			for (int j = 0; j < 8; j++)
			{
				iRow.CreateCell(j);
				iRow.Cells[j].CellStyle = centerStyle;
			}
			iRow.CreateCell(0).SetCellValue(strSaveDate);
			iRow.GetCell(0).CellStyle = centerGrey;
			// The date is taken as the text before the first space, and the hour row below takes
			// the second part.
			string time = Common.GetTime(FilePara.Save_Time);
			try
			{
				// If the time string is empty or has no space, the index fails and "---" is
				// written instead.
				iRow.CreateCell(2).SetCellValue(time.Split(' ')[0]);
			}
			catch
			{
				iRow.CreateCell(2).SetCellValue("---");
			}
			iRow.GetCell(2).CellStyle = centerStyle;
			iRow.CreateCell(4).SetCellValue(strAmbient);
			iRow.GetCell(4).CellStyle = centerGrey;
			// A stored 0 is shown as "-"; otherwise the value is divided by 10 and reduced by 100
			// before unit conversion. For example, 1250 gives 25.0 in the unit from
			// Common.TempUnit.
			if (IRHeader.Env == 0)
			{
				iRow.CreateCell(6).SetCellValue("-");
			}
			else
			{
				iRow.CreateCell(6).SetCellValue($"{Common.GetTemp((float)IRHeader.Env / 10 - 100).ToString("0.0")}{Common.TempUnit}");
			}
			iRow.GetCell(6).CellStyle = centerStyle;
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 0, 1));
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 2, 3));
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 4, 5));
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 6, 7));
			RowCount++;
			iRow = sheet.CreateRow(RowCount);
			iRow.HeightInPoints = RowHeight;
			for (int k = 0; k < 8; k++)
			{
				iRow.CreateCell(k);
				iRow.Cells[k].CellStyle = centerStyle;
			}
			iRow.CreateCell(0).SetCellValue(strSaveHour);
			iRow.GetCell(0).CellStyle = centerGrey;
			try
			{
				iRow.CreateCell(2).SetCellValue(time.Split(' ')[1]);
			}
			catch
			{
				iRow.CreateCell(2).SetCellValue("---");
			}
			iRow.GetCell(2).CellStyle = centerStyle;
			iRow.CreateCell(4).SetCellValue(strRefTemp);
			iRow.GetCell(4).CellStyle = centerGrey;
			// Reflected temperature uses the same /10 - 100 decoding as ambient, but with no zero
			// check.
			iRow.CreateCell(6).SetCellValue($"{Common.GetTemp((float)IRHeader.Ref_Temp / 10 - 100).ToString("0.0")}{Common.TempUnit}");
			iRow.GetCell(6).CellStyle = centerStyle;
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 0, 1));
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 2, 3));
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 4, 5));
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 6, 7));
			RowCount++;
			iRow = sheet.CreateRow(RowCount);
			iRow.HeightInPoints = RowHeight;
			for (int l = 0; l < 8; l++)
			{
				iRow.CreateCell(l);
				iRow.Cells[l].CellStyle = centerStyle;
			}
			iRow.CreateCell(0).SetCellValue(strMaxTemp);
			iRow.GetCell(0).CellStyle = centerGrey;
			// Max and min come from the picture box's rectangle statistics, not from the file
			// header.
			iRow.CreateCell(2).SetCellValue($"{Common.GetTemp(irbox.IRImageLibrary.RectMaxTemp).ToString("0.0")}{Common.TempUnit}");
			iRow.GetCell(2).CellStyle = centerStyle;
			iRow.CreateCell(4).SetCellValue(strHum);
			iRow.GetCell(4).CellStyle = centerGrey;
			if (IRHeader.Humid == 0)
			{
				iRow.CreateCell(6).SetCellValue("-");
			}
			else
			{
				iRow.CreateCell(6).SetCellValue($"{IRHeader.Humid}%");
			}
			iRow.GetCell(6).CellStyle = centerStyle;
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 0, 1));
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 2, 3));
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 4, 5));
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 6, 7));
			RowCount++;
			iRow = sheet.CreateRow(RowCount);
			iRow.HeightInPoints = RowHeight;
			for (int m = 0; m < 8; m++)
			{
				iRow.CreateCell(m);
				iRow.Cells[m].CellStyle = centerStyle;
			}
			iRow.CreateCell(0).SetCellValue(strMinTemp);
			iRow.GetCell(0).CellStyle = centerGrey;
			iRow.CreateCell(2).SetCellValue($"{Common.GetTemp(irbox.IRImageLibrary.RectMinTemp).ToString("0.0")}{Common.TempUnit}");
			iRow.GetCell(2).CellStyle = centerStyle;
			iRow.CreateCell(4).SetCellValue(strDistance);
			iRow.GetCell(4).CellStyle = centerGrey;
			// The distance is converted with Common.GetLength and suffixed with Common.LengthUnit.
			iRow.CreateCell(6).SetCellValue($"{Common.GetLength(IRParaSetup.Dist).ToString("0.0")}{Common.LengthUnit}");
			iRow.GetCell(6).CellStyle = centerStyle;
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 0, 1));
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 2, 3));
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 4, 5));
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 6, 7));
			RowCount++;
			sheet.CreateRow(RowCount++).HeightInPoints = RowHeight;
		}

		/// <summary>
		/// Writes a header row and one row per measurement object, in the order points (P), lines
		/// (L), point-to-point (D), then rectangles (R), each group sorted by Index. Columns 1-2,
		/// 4-5 and 7-8 are merged in every row. Returns before writing anything, without a spacer
		/// row, when all four lists are empty.
		/// </summary>
		public void InsertTableObject()
		{
			List<IRPointObj> listPoint = irbox.ListPoint;
			List<IRLineObj> listLine = irbox.ListLine;
			List<IRRectObj> listRect = irbox.ListRect;
			List<IRPointToPointObj> listPointToPoint = irbox.ListPointToPoint;
			// Sorts the lists returned by irbox in place, ascending by Index.
			listPoint.Sort((a, b) => a.Index.CompareTo(b.Index));
			listLine.Sort((a, b) => a.Index.CompareTo(b.Index));
			listRect.Sort((a, b) => a.Index.CompareTo(b.Index));
			listPointToPoint.Sort((a, b) => a.Index.CompareTo(b.Index));
			if (listPoint.Count == 0 && listLine.Count == 0 && listRect.Count == 0 && listPointToPoint.Count == 0)
			{
				return;
			}
			IRow iRow = sheet.CreateRow(RowCount);
			iRow.HeightInPoints = RowHeight;
			// Creates one bordered cell for each of the 11 columns so merged and empty cells keep
			// borders.
			for (int i = 0; i < arrColWidth.Length; i++)
			{
				iRow.CreateCell(i);
				iRow.Cells[i].CellStyle = centerStyle;
			}
			iRow.Cells[0].SetCellValue(strNo);
			iRow.GetCell(0).CellStyle = centerGrey;
			iRow.Cells[1].SetCellValue(strMaxTemp);
			iRow.GetCell(1).CellStyle = centerGrey;
			iRow.Cells[3].SetCellValue(strMinTemp);
			iRow.GetCell(3).CellStyle = centerGrey;
			iRow.Cells[4].SetCellValue(strAvgTemp);
			iRow.GetCell(4).CellStyle = centerGrey;
			iRow.Cells[6].SetCellValue(strEmis);
			iRow.GetCell(6).CellStyle = centerGrey;
			iRow.Cells[7].SetCellValue(strRefTemp);
			iRow.GetCell(7).CellStyle = centerGrey;
			iRow.Cells[9].SetCellValue(strHum);
			iRow.GetCell(9).CellStyle = centerGrey;
			iRow.Cells[10].SetCellValue(strDistance);
			iRow.GetCell(10).CellStyle = centerGrey;
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 1, 2));
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 4, 5));
			sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 7, 8));
			RowCount++;
			foreach (IRPointObj point in listPoint)
			{
				IRow row = sheet.CreateRow(RowCount);
				row.HeightInPoints = RowHeight;
				sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 1, 2));
				sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 4, 5));
				sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 7, 8));
				for (int j = 0; j < arrColWidth.Length; j++)
				{
					row.CreateCell(j);
				}
				row.Cells[0].SetCellValue($"P {point.Index}");
				row.Cells[1].SetCellValue($"{Common.GetTemp(point.Tempobj.MaxTemp).ToString("0.0")}{Common.TempUnit}");
				row.Cells[3].SetCellValue($"{Common.GetTemp(point.Tempobj.MinTemp).ToString("0.0")}{Common.TempUnit}");
				row.Cells[4].SetCellValue($"{Common.GetTemp(point.Tempobj.AvgTemp).ToString("0.0")}{Common.TempUnit}");
				// Emissivity uses the "0.0#" format: 0.95 gives "0.95", 0.9 gives "0.9" and 1
				// gives "1.0".
				row.Cells[6].SetCellValue(point.Tempobj.Eess.ToString("0.0#"));
				row.Cells[7].SetCellValue($"{Common.GetTemp(point.Tempobj.Reflec).ToString("0.0")}{Common.TempUnit}");
				// A humidity of exactly 0 is shown as "-"; otherwise it is rounded to a whole
				// percent, so 45.6 gives "46%".
				if (point.Tempobj.Humid == 0f)
				{
					row.Cells[9].SetCellValue("-");
				}
				else
				{
					row.Cells[9].SetCellValue($"{point.Tempobj.Humid.ToString("F0")}%");
				}
				row.Cells[10].SetCellValue($"{Common.GetLength(point.Tempobj.Dist).ToString("0.0")}{Common.LengthUnit}");
				for (int k = 0; k < arrColWidth.Length; k++)
				{
					row.GetCell(k).CellStyle = centerStyle;
				}
				RowCount++;
			}
			// Line rows follow the same column layout as point rows, with the prefix L.
			foreach (IRLineObj line in listLine)
			{
				IRow row = sheet.CreateRow(RowCount);
				row.HeightInPoints = RowHeight;
				sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 1, 2));
				sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 4, 5));
				sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 7, 8));
				for (int l = 0; l < arrColWidth.Length; l++)
				{
					row.CreateCell(l);
				}
				row.Cells[0].SetCellValue($"L {line.Index}");
				row.Cells[1].SetCellValue($"{Common.GetTemp(line.Tempobj.MaxTemp).ToString("0.0")}{Common.TempUnit}");
				row.Cells[3].SetCellValue($"{Common.GetTemp(line.Tempobj.MinTemp).ToString("0.0")}{Common.TempUnit}");
				row.Cells[4].SetCellValue($"{Common.GetTemp(line.Tempobj.AvgTemp).ToString("0.0")}{Common.TempUnit}");
				row.Cells[6].SetCellValue(line.Tempobj.Eess.ToString("0.0#"));
				row.Cells[7].SetCellValue($"{Common.GetTemp(line.Tempobj.Reflec).ToString("0.0")}{Common.TempUnit}");
				if (line.Tempobj.Humid == 0f)
				{
					row.Cells[9].SetCellValue("-");
				}
				else
				{
					row.Cells[9].SetCellValue($"{line.Tempobj.Humid.ToString("F0")}%");
				}
				row.Cells[10].SetCellValue($"{Common.GetLength(line.Tempobj.Dist).ToString("0.0")}{Common.LengthUnit}");
				for (int m = 0; m < arrColWidth.Length; m++)
				{
					row.GetCell(m).CellStyle = centerStyle;
				}
				RowCount++;
			}
			// Point-to-point rows use the prefix D and are written before rectangles.
			foreach (IRPointToPointObj pointToPoint in listPointToPoint)
			{
				IRow row = sheet.CreateRow(RowCount);
				row.HeightInPoints = RowHeight;
				sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 1, 2));
				sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 4, 5));
				sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 7, 8));
				for (int n = 0; n < arrColWidth.Length; n++)
				{
					row.CreateCell(n);
				}
				row.Cells[0].SetCellValue($"D {pointToPoint.Index}");
				row.Cells[1].SetCellValue($"{Common.GetTemp(pointToPoint.Tempobj.MaxTemp).ToString("0.0")}{Common.TempUnit}");
				row.Cells[3].SetCellValue($"{Common.GetTemp(pointToPoint.Tempobj.MinTemp).ToString("0.0")}{Common.TempUnit}");
				row.Cells[4].SetCellValue($"{Common.GetTemp(pointToPoint.Tempobj.AvgTemp).ToString("0.0")}{Common.TempUnit}");
				row.Cells[6].SetCellValue(pointToPoint.Tempobj.Eess.ToString("0.0#"));
				row.Cells[7].SetCellValue($"{Common.GetTemp(pointToPoint.Tempobj.Reflec).ToString("0.0")}{Common.TempUnit}");
				if (pointToPoint.Tempobj.Humid == 0f)
				{
					row.Cells[9].SetCellValue("-");
				}
				else
				{
					row.Cells[9].SetCellValue($"{pointToPoint.Tempobj.Humid.ToString("F0")}%");
				}
				row.Cells[10].SetCellValue($"{Common.GetLength(pointToPoint.Tempobj.Dist).ToString("0.0")}{Common.LengthUnit}");
				for (int styleCol = 0; styleCol < arrColWidth.Length; styleCol++)
				{
					row.GetCell(styleCol).CellStyle = centerStyle;
				}
				RowCount++;
			}
			// Rectangle rows come last, with the prefix R.
			foreach (IRRectObj rect in listRect)
			{
				IRow row = sheet.CreateRow(RowCount);
				row.HeightInPoints = RowHeight;
				sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 1, 2));
				sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 4, 5));
				sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 7, 8));
				for (int createCol = 0; createCol < arrColWidth.Length; createCol++)
				{
					row.CreateCell(createCol);
				}
				row.Cells[0].SetCellValue($"R {rect.Index}");
				row.Cells[1].SetCellValue($"{Common.GetTemp(rect.Tempobj.MaxTemp).ToString("0.0")}{Common.TempUnit}");
				row.Cells[3].SetCellValue($"{Common.GetTemp(rect.Tempobj.MinTemp).ToString("0.0")}{Common.TempUnit}");
				row.Cells[4].SetCellValue($"{Common.GetTemp(rect.Tempobj.AvgTemp).ToString("0.0")}{Common.TempUnit}");
				row.Cells[6].SetCellValue(rect.Tempobj.Eess.ToString("0.0#"));
				row.Cells[7].SetCellValue($"{Common.GetTemp(rect.Tempobj.Reflec).ToString("0.0")}{Common.TempUnit}");
				if (rect.Tempobj.Humid == 0f)
				{
					row.Cells[9].SetCellValue("-");
				}
				else
				{
					row.Cells[9].SetCellValue($"{rect.Tempobj.Humid.ToString("F0")}%");
				}
				row.Cells[10].SetCellValue($"{Common.GetLength(rect.Tempobj.Dist).ToString("0.0")}{Common.LengthUnit}");
				for (int styleCol = 0; styleCol < arrColWidth.Length; styleCol++)
				{
					row.GetCell(styleCol).CellStyle = centerStyle;
				}
				RowCount++;
			}
			// A blank spacer row closes the table.
			sheet.CreateRow(RowCount++).HeightInPoints = RowHeight;
		}

		/// <summary>
		/// Copies the bitmap into a new Bitmap of the same size, encodes the copy as PNG and
		/// returns the bytes; the caller's bitmap is not disposed here.
		/// </summary>
		private byte[] ImageToByte(Bitmap bitmap)
		{
			Bitmap image = new Bitmap(bitmap, bitmap.Width, bitmap.Height);
			MemoryStream memoryStream = new MemoryStream();
			image.Save(memoryStream, global::System.Drawing.Imaging.ImageFormat.Png);
			image.Dispose();
			return memoryStream.ToArray();
		}
	}
}
