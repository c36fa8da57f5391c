/*
 * Builds the "Sum of Pressure Loss Calculations" report, a table with one row per inventoried pipe
 * showing length, load, size, pressure drop, start and end pressure and pressure source. Both
 * drawMe and ExportCSV fetch the document's inventoried objects and hand them to composeGrid,
 * which lays out ten columns per row. A non-null CSVContents puts composeGrid in export mode:
 * every column is written as CSV text and nothing is drawn. When CSVContents is null, only the
 * columns enabled in the document's display defaults are drawn. calculateWidth,
 * calculateNumberOfLines and calculateSOPLSize give the unscaled size, so they must stay in step
 * with the rows drawMe emits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NP3D;
namespace PrisaBex
{
	/// <summary>
	/// Report grid object whose objectType is TPT_SOPLRpt; that type also selects which column
	/// settings in displayDefaults apply to it.
	/// </summary>
	class TPPipeSOPLGrid : TPReoGrid
	{
		public TPPipeSOPLGrid(PrisaBexDocument ownerDoc, NP3D.Point3D placeAt) : base(ownerDoc, placeAt)
		{
			objectType = TPBaseObject.EvteDexTypes.TPT_SOPLRpt;
		}
		public override string dwgObjectTypename()
		{
			return "SOPLReport";
		}
		/// <summary>
		/// Writes the report to filePath as CSV and returns true once the write succeeds; an
		/// exception from the write still propagates after CSVContents is reset. Export mode writes
		/// every column, whatever the display settings.
		/// </summary>
		public override bool ExportCSV(String filePath)
		{
			CSVContents = new System.Text.StringBuilder();
			List<TPBaseObject> inventoriedObjects = doc.findInventoriedObjects();
			// In export mode composeGrid only reads the rectangle heights, so this fixed row
			// height never reaches the output text.
			int gridHeight = 12;
			System.Drawing.Point imagePlace = new System.Drawing.Point(0, 0);
			NP3D.Point3D placeAt = new NP3D.Point3D(placePoint.x, placePoint.y, placePoint.z);
			System.Drawing.Rectangle imageRect = new System.Drawing.Rectangle(imagePlace, new System.Drawing.Size(outline.Size.Width, gridHeight));
			CSVContents.AppendLine("Sum of Pressure Loss Calculations");
			imageRect.Y += gridHeight;
			// The null Graphics and Camera are never used, because CSVContents is non-null for the
			// whole call.
			composeGrid(null, null, inventoriedObjects, gridHeight, imageRect);
			try
			{
				System.IO.File.WriteAllText(filePath, CSVContents.ToString());
			}
			finally
			{
				// A non-null CSVContents switches composeGrid into export mode. It must be null again
				// before the next drawMe, even when the write fails.
				CSVContents = null;
			}
			return true;
		}
		/// <summary>
		/// Draws the title row, the grid and then up to two footer lines, each one gridHeight tall
		/// and stacked downward from the projected placePoint.
		/// </summary>
		public override void drawMe(System.Drawing.Graphics g, NP3D.Camera c, bool showConnectionPoints, bool printing)
		{
			List<TPBaseObject> inventoriedObjects = doc.findInventoriedObjects();
			// The row height follows the object's scale and the camera's display scaling at
			// placePoint, so the table grows and shrinks with zoom.
			int gridHeight = (int) (FONT_BASED_DETAIL_HEIGHT * scale * c.displayScaling(placePoint) * 15f);
			System.Drawing.Point imagePlace = c.point2DFromPoint3D(placePoint).asPoint;
			NP3D.Point3D placeAt = new NP3D.Point3D(placePoint.x, placePoint.y, placePoint.z);
			System.Drawing.Rectangle imageRect = new System.Drawing.Rectangle(imagePlace, new System.Drawing.Size(outline.Size.Width, gridHeight));
			System.Drawing.StringFormat titleGridFormat = new System.Drawing.StringFormat();
			titleGridFormat.Alignment = System.Drawing.StringAlignment.Center;
			drawCell(g, c, "Sum of Pressure Loss Calculations", imageRect, titleGridFormat, CellKind.CK_Titleish, false);
			imageRect.Y += gridHeight;
			composeGrid(g, c, inventoriedObjects, gridHeight, imageRect);
			// composeGrid moves its own copy of the rectangle, because Rectangle is a struct, so
			// the position is advanced again here: a double-height header plus one row per pipe.
			// For 3 pipes that is (3 + 2) × gridHeight.
			imageRect.Y += (inventoriedObjects.Count() + 2) * gridHeight;
			// The footnote appears once if any pipe is not flow-adjustable; those are the pipes
			// whose size cell composeGrid draws with the emphasis flag.
			if (weWantANoteLine(inventoriedObjects) > 0)
			{
				titleGridFormat.Alignment = System.Drawing.StringAlignment.Near;
				drawCell(g, c, "*Pipe sizes in bold are explicitly specified.", imageRect, titleGridFormat, CellKind.CK_Titleish, false);
				imageRect.Y += gridHeight;
			}
			if (!TPDocumentWriter.Empty(doc.sizingOptions.sizingValidityMsg))
			{
				titleGridFormat.Alignment = System.Drawing.StringAlignment.Near;
				// Ellipsis trimming keeps a long sizing message inside its single row.
				titleGridFormat.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
				drawCell(g, c, doc.sizingOptions.sizingValidityMsg, imageRect, titleGridFormat, CellKind.CK_Titleish, false);
				imageRect.Y += gridHeight;
			}
		}
		/// <summary>
		/// Emits the header row (i = -1) and then one row per object, walking the ten columns left
		/// to right. Every object in tracableObjects is cast to TPPipeObject, so the list must hold
		/// only pipes. pipeList is rebuilt on each call and holds each pipe row's rectangle
		/// together with its pipe.
		/// </summary>
		protected void composeGrid(System.Drawing.Graphics g, NP3D.Camera c, List<TPBaseObject> tracableObjects, int stdBoxHeight, System.Drawing.Rectangle imageRect)
		{
			TPDisplayInfo displayInfo = doc.displayDefaults;
			pipeList.Clear();
			float totalLength = 0;
			System.Drawing.StringFormat titleGridFormat = new System.Drawing.StringFormat();
			titleGridFormat.Alignment = System.Drawing.StringAlignment.Center;
			for (int i = -1; i < tracableObjects.Count; i++)
			{
				TPPipeObject pipe = null;
				TPConnectionPoint supplierSexedCP = null;
				TPConnectionPoint consumerSexedCP = null;
				EvteDexObject tPipe = null;
				bool drawAlert = false;
				int rowHeight = stdBoxHeight;
				System.Drawing.Rectangle realestateRect = new System.Drawing.Rectangle(imageRect.Location, imageRect.Size);
				RowType r = RowType.RT_PipeDetail;
				if (i < 0)
				{
					r = RowType.RT_Title;
					// The header is twice as tall so that its two-line captions, split by \r\n,
					// fit.
					rowHeight = 2 * stdBoxHeight;
				}
				else
				{
					pipe = (TPPipeObject)tracableObjects[i];
					tPipe = TracAvailableObjectLists.availableTracObjects.pipeByIdentifier[pipe.pipeIdentifier];
					// The Start column reads the connection found with CT_Consumer and the End
					// column reads the one found with CT_Supplier. The alert test below compares
					// the CT_Supplier connection's pressure against the pipe's minimum.
					supplierSexedCP = pipe.findSexedConnection(TPConnectionPoint.ConnectionTypes.CT_Consumer);
					consumerSexedCP = pipe.findSexedConnection(TPConnectionPoint.ConnectionTypes.CT_Supplier);
					// A row is drawn as an alert when a pipe that was adjusted or cannot be
					// resized has a nonzero section drop and ends below its working minimum
					// pressure, or when resizing reported an error.
					if ((pipe.adjusted || !pipe.flowAdjustable) && pipe.sectionPressureDrop != 0 && consumerSexedCP != null && consumerSexedCP.soplPressure < pipe.workingMinPressure)
						drawAlert = true;
					if (pipe.hasResizeError)
						drawAlert = true;
					System.Drawing.Rectangle pipeRect = new System.Drawing.Rectangle(realestateRect.Location, new System.Drawing.Size(outline.Size.Width, rowHeight));
					pipeList.Add(new ReportPipeLine(pipeRect, pipe));
				}
				char[] lineCharacters = ("-").ToCharArray();
				int widthRemaining = outline.Size.Width;
				// detailsRemaining is the sum of the nominal widths of the enabled columns. Each
				// column takes widthRemaining × its nominal width / detailsRemaining, and then
				// both totals shrink. The last enabled column therefore takes exactly what is
				// left, so rounding never leaves a gap. Example: with an outline width of 600 and
				// all columns on (547), ID gets (int)(600 × 92 / 547) = 100, leaving 500 for 455
				// units.
				int detailsRemaining = calculateWidth();
				for (int c1 = 0; c1 < 10; c1++)
				{
					if (r == RowType.RT_Title)
						titleGridFormat.Alignment = System.Drawing.StringAlignment.Center;
					else
						titleGridFormat.Alignment = System.Drawing.StringAlignment.Near;
					bool isTitle = false;
					bool hasUnderlining = false;
					String cellContent = "";
					// A width of zero marks the column as hidden. If no case below sets a width,
					// nothing is drawn and the x position does not move.
					realestateRect.Size = new System.Drawing.Size(0, rowHeight);
					switch (c1)
					{
						case 0:
							if (CSVContents != null || displayInfo.valuePresent(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_Name))
							{
								realestateRect.Size = new System.Drawing.Size((int)((float)widthRemaining * WIDTH_ID / detailsRemaining), rowHeight);
								widthRemaining -= realestateRect.Size.Width;
								detailsRemaining -= WIDTH_ID;
								switch (r)
								{
									case RowType.RT_Title:
										titleGridFormat.Alignment = System.Drawing.StringAlignment.Near;
										cellContent = "\r\nID";
										break;
									case RowType.RT_PipeDetail:
										// An unnamed pipe falls back to its inventory ID.
										if (TPDocumentWriter.Empty(pipe.name))
											cellContent = pipe.inventoryID;
										else
											cellContent = pipe.name;
										break;
								}
							}
							break;
						case 1:
							if (CSVContents != null || displayInfo.valuePresent(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_PipeMaterialAbbrev))
							{
								realestateRect.Size = new System.Drawing.Size((int)((float)widthRemaining * WIDTH_TYPE / detailsRemaining), rowHeight);
								widthRemaining -= realestateRect.Size.Width;
								detailsRemaining -= WIDTH_TYPE;
								switch (r)
								{
									case RowType.RT_Title:
										cellContent = "\r\nType";
										break;
									case RowType.RT_PipeDetail:
										cellContent = tPipe.BOMLegend;
										break;
								}
							}
							break;
						case 2:
							if (CSVContents != null || displayInfo.valuePresent(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_Length))
							{
								realestateRect.Size = new System.Drawing.Size((int)((float)widthRemaining * WIDTH_LENGTH / detailsRemaining), rowHeight);
								widthRemaining -= realestateRect.Size.Width;
								detailsRemaining -= WIDTH_LENGTH;
								switch (r)
								{
									case RowType.RT_Title:
										cellContent = "\r\nLength";
										break;
									case RowType.RT_PipeDetail:
										titleGridFormat.Alignment = System.Drawing.StringAlignment.Far;
										cellContent = pipe.length.ToString() + "'";
										totalLength += pipe.length;
										break;
								}
							}
							break;
						case 3:
							if (CSVContents != null || displayInfo.valuePresent(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_MBTULoad))
							{
								realestateRect.Size = new System.Drawing.Size((int)((float)widthRemaining * WIDTH_LOAD / detailsRemaining), rowHeight);
								widthRemaining -= realestateRect.Size.Width;
								detailsRemaining -= WIDTH_LOAD;
								switch (r)
								{
									case RowType.RT_Title:
										cellContent = "Load\r\n(MBTU)";
										break;
									case RowType.RT_PipeDetail:
										titleGridFormat.Alignment = System.Drawing.StringAlignment.Far;
										cellContent = pipe.workingLoad.ToString();
										break;
								}
							}
							break;
						case 4:
							if (CSVContents != null || displayInfo.valuePresent(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_Diameter))
							{
								realestateRect.Size = new System.Drawing.Size((int)((float)widthRemaining * WIDTH_SIZE / detailsRemaining), rowHeight);
								widthRemaining -= realestateRect.Size.Width;
								detailsRemaining -= WIDTH_SIZE;
								switch (r)
								{
									case RowType.RT_Title:
										cellContent = "\r\nSize";
										break;
									case RowType.RT_PipeDetail:
										titleGridFormat.Alignment = System.Drawing.StringAlignment.Far;
										cellContent = pipe.diameterForLabel;
										// Pipes that cannot be resized get the emphasis flag
										// passed to drawCell; the footnote drawn by drawMe
										// explains it.
										hasUnderlining = !pipe.flowAdjustable;
										break;
								}
							}
							break;
						case 5:
							if (CSVContents != null || displayInfo.valuePresent(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_DropFt))
							{
								realestateRect.Size = new System.Drawing.Size((int)((float)widthRemaining * WIDTH_DROPFT / detailsRemaining), rowHeight);
								widthRemaining -= realestateRect.Size.Width;
								detailsRemaining -= WIDTH_DROPFT;
								switch (r)
								{
									case RowType.RT_Title:
										cellContent = "Drop/ft.\r\nW.C.";
										break;
									case RowType.RT_PipeDetail:
										float dropAmount = 0;
										titleGridFormat.Alignment = System.Drawing.StringAlignment.Far;
										// A zero-length pipe shows 0.0000 for drop per foot
										// instead of dividing by zero.
										if (pipe.length != 0)
											dropAmount = pipe.sectionPressureDrop / pipe.length;
										cellContent = dropAmount.ToString("F4");
										break;
								}
							}
							break;
						case 6:
							if (CSVContents != null || displayInfo.valuePresent(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_SectionDrop))
							{
								realestateRect.Size = new System.Drawing.Size((int)((float)widthRemaining * WIDTH_SECTIONDROP / detailsRemaining), rowHeight);
								widthRemaining -= realestateRect.Size.Width;
								detailsRemaining -= WIDTH_SECTIONDROP;
								switch (r)
								{
									case RowType.RT_Title:
										cellContent = "Section\r\nDrop W.C.";
										break;
									case RowType.RT_PipeDetail:
										titleGridFormat.Alignment = System.Drawing.StringAlignment.Far;
										cellContent = pipe.sectionPressureDrop.ToString("F3");
										break;
								}
							}
							break;
						case 7:
							if (CSVContents != null || displayInfo.valuePresent(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_StartPress))
							{
								realestateRect.Size = new System.Drawing.Size((int)((float)widthRemaining * WIDTH_STARTPRESS / detailsRemaining), rowHeight);
								widthRemaining -= realestateRect.Size.Width;
								detailsRemaining -= WIDTH_STARTPRESS;
								switch (r)
								{
									case RowType.RT_Title:
										cellContent = "Start\r\nW.C.";
										break;
									case RowType.RT_PipeDetail:
										titleGridFormat.Alignment = System.Drawing.StringAlignment.Far;
										// "--" stands in for a pipe with no matching connection.
										if (supplierSexedCP != null)
											cellContent = supplierSexedCP.soplPressure.ToString("F3");
										else
											cellContent = "--";
										break;
								}
							}
							break;
						case 8:
							if (CSVContents != null || displayInfo.valuePresent(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_EndPress))
							{
								realestateRect.Size = new System.Drawing.Size((int)((float)widthRemaining * WIDTH_ENDPRESS / detailsRemaining), rowHeight);
								widthRemaining -= realestateRect.Size.Width;
								detailsRemaining -= WIDTH_ENDPRESS;
								switch (r)
								{
									case RowType.RT_Title:
										cellContent = "End\r\nW.C.";
										break;
									case RowType.RT_PipeDetail:
										titleGridFormat.Alignment = System.Drawing.StringAlignment.Far;
										if (consumerSexedCP != null)
											cellContent = consumerSexedCP.soplPressure.ToString("F3");
										else
											cellContent = "--";
										break;
								}
							}
							break;
						case 9:
							if (CSVContents != null || displayInfo.valuePresent(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_FromTo))
							{
								realestateRect.Size = new System.Drawing.Size((int)((float)widthRemaining * WIDTH_FROM / detailsRemaining), rowHeight);
								widthRemaining -= realestateRect.Size.Width;
								detailsRemaining -= WIDTH_FROM;
								switch (r)
								{
									case RowType.RT_Title:
										cellContent = "\r\nSource";
										break;
									case RowType.RT_PipeDetail:
										String fromPipeName = "";
										// The source name is tried in this order for an appliance:
										// its name, then its part number, then "Gas Source" for
										// supplier-only appliances and "Regulator" for the rest. A
										// source pipe is shown by its name, or its inventory ID if
										// it has no name. Any other source, or none, gives an
										// empty cell.
										if (pipe.pressureSource != null && pipe.pressureSource.objectType == TPBaseObject.EvteDexTypes.TPT_Appliance)
										{
											TPApplianceObject app = (TPApplianceObject)pipe.pressureSource;
											if (!TPDocumentWriter.Empty(app.name))
												fromPipeName = app.name;
											else if (!TPDocumentWriter.Empty(app.partNo))
												fromPipeName = app.partNo;
											else if (app.appClass == TPApplianceObject.ApplianceClass.AC_SupplierOnly)
												fromPipeName = "Gas Source";
											else
												fromPipeName = "Regulator";
										}
										else if (pipe.pressureSource != null && pipe.pressureSource.objectType == TPBaseObject.EvteDexTypes.TPT_Pipe)
										{
											TPPipeObject sourcePipe = (TPPipeObject)pipe.pressureSource;
											if (TPDocumentWriter.Empty(sourcePipe.name))
												fromPipeName = sourcePipe.inventoryID;
											else
												fromPipeName = sourcePipe.name;
										}
										cellContent = fromPipeName;
										break;
								}
							}
							break;
					}
					// Export mode writes every cell, including the multi-line header captions,
					// through FormatCSV and adds a trailing comma.
					if (CSVContents != null)
						CSVContents.Append(FormatCSV(cellContent) + ",");
					else if (realestateRect.Size.Width > 0)
					{
						// Alert colouring takes priority over header styling, so a row in alert
						// shows the alert kind in every cell.
						CellKind k = CellKind.CK_Normal;
						if (drawAlert)
							k = CellKind.CK_Alertish;
						else if (r == RowType.RT_Title || isTitle)
							k = CellKind.CK_Titleish;
						drawCell(g, c, cellContent, realestateRect, titleGridFormat, k, hasUnderlining);
					}
					realestateRect.Location = new System.Drawing.Point(realestateRect.Location.X + realestateRect.Size.Width, realestateRect.Location.Y);
				}
				if (CSVContents != null)
				{
					// Drops the comma after the last cell before ending the CSV line.
					CSVContents.Remove(CSVContents.Length - 1, 1);
					CSVContents.AppendLine();
				}
				else
					imageRect.Y += rowHeight;
			}
		}
		/// <summary>
		/// Adds up the nominal widths of the columns enabled for this report type. With all ten
		/// enabled the sum is 547, the same as DEFAULT_SOPL_WIDTH. composeGrid uses this total as
		/// its starting denominator.
		/// </summary>
		public override int calculateWidth()
		{
			TPDisplayInfo displayInfo = doc.displayDefaults;
			int width = 0;
			if (displayInfo.valuePresent(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_Name))
				width += WIDTH_ID;
			if (displayInfo.valuePresent(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_PipeMaterialAbbrev))
				width += WIDTH_TYPE;
			if (displayInfo.valuePresent(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_Length))
				width += WIDTH_LENGTH;
			if (displayInfo.valuePresent(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_MBTULoad))
				width += WIDTH_LOAD;
			if (displayInfo.valuePresent(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_Diameter))
				width += WIDTH_SIZE;
			if (displayInfo.valuePresent(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_DropFt))
				width += WIDTH_DROPFT;
			if (displayInfo.valuePresent(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_SectionDrop))
				width += WIDTH_SECTIONDROP;
			if (displayInfo.valuePresent(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_StartPress))
				width += WIDTH_STARTPRESS;
			if (displayInfo.valuePresent(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_EndPress))
				width += WIDTH_ENDPRESS;
			if (displayInfo.valuePresent(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_FromTo))
				width += WIDTH_FROM;
			return width;
		}
		/// <summary>
		/// Equals the sum of all ten WIDTH_ values below, that is, the nominal width with every
		/// column shown.
		/// </summary>
		public static int DEFAULT_SOPL_WIDTH = 547;
		/// <summary>
		/// composeGrid uses RT_Title for its header row and RT_PipeDetail for each pipe row.
		/// </summary>
		protected enum RowType { RT_Title = 0, RT_PipeDetail, RT_BlankRow };
		/// <summary>
		/// Nominal column widths, used only as proportions of the actual outline width when drawing
		/// and summed directly by calculateWidth.
		/// </summary>
		public static int WIDTH_ID = 92;
		public static int WIDTH_TYPE = 34;
		public static int WIDTH_LENGTH = 47;
		public static int WIDTH_LOAD = 47;
		public static int WIDTH_SIZE = 38;
		public static int WIDTH_DROPFT = 44;
		public static int WIDTH_SECTIONDROP = 59;
		public static int WIDTH_STARTPRESS = 47;
		public static int WIDTH_ENDPRESS = 47;
		public static int WIDTH_FROM = 92;
		/// <summary>
		/// Counts report rows in units of one detail height: one per pipe, plus the footnote and
		/// the sizing message when drawMe shows them, plus 3 for the title and the double-height
		/// header. Example: 4 pipes with a footnote and no message give 4 + 1 + 3 = 8.
		/// </summary>
		public override int calculateNumberOfLines()
		{
			int numberOfLines = 0;
			List<TPBaseObject> inventoriedObjects = doc.findInventoriedObjects();
			numberOfLines += inventoriedObjects.Count;
			numberOfLines += weWantANoteLine(inventoriedObjects);
			if (!TPDocumentWriter.Empty(doc.sizingOptions.sizingValidityMsg))
				++numberOfLines;
			return numberOfLines + 3;
		}
		/// <summary>
		/// Returns 1 as soon as it finds a pipe that is not flow-adjustable. An empty list, or one
		/// without such a pipe, gives 0, so the result can be added straight into a line count.
		/// </summary>
		int weWantANoteLine(List<TPBaseObject> tracableObjects)
		{
			foreach (TPBaseObject baseObject in tracableObjects)
			{
				if (baseObject.objectType == TPBaseObject.EvteDexTypes.TPT_Pipe)
				{
					if (!((TPPipeObject)baseObject).flowAdjustable)
						return 1;
				}
			}
			return 0;
		}
		/// <summary>
		/// Builds a throwaway grid at the origin so the size can be measured without placing the
		/// report. The height uses the unscaled detail height, not the zoomed row height that
		/// drawMe computes.
		/// </summary>
		public static System.Drawing.Size calculateSOPLSize(PrisaBexDocument doc)
		{
			TPPipeSOPLGrid sopl = new TPPipeSOPLGrid(doc, new NP3D.Point3D(0, 0, 0));
			return new System.Drawing.Size(sopl.calculateWidth(), FONT_BASED_DETAIL_HEIGHT * sopl.calculateNumberOfLines());
		}
	}
}
