/*
 * Reads four kinds of data from the active AutoCAD drawing into static observable collections and
 * then passes them to an export step. The four are a building list table, an economic and
 * technical indicator table, the vertices of the red-line polylines, and a few design-note values.
 * Button_Click hides the window and lets the user window-select entities. It writes layer-filtered
 * entities to a drawing file, then runs the building, indicator, red-line and design collectors in
 * that order inside one transaction. The order matters: the building collector fills groupedLines,
 * m_vp and m_arrTitleText, and the later collectors read them. Table parsing groups drawing lines
 * into tables, picks the group nearest a title text, finds header texts, narrows column X ranges
 * and row Y bands, and joins the text found in each cell. Button_output checks the project name,
 * the collected data and the plot style, then shows a self-check dialog before exporting.
 */
namespace MeldaVel
{
	using Autodesk.AutoCAD.DatabaseServices;
	using Autodesk.AutoCAD.EditorInput;
	using Autodesk.AutoCAD.Geometry;
	using MeldaVel.interactive.input;
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Input;
	using System.Windows.Media;
	using unvell.ReoGrid;
	using Autodesk.AutoCAD.ApplicationServices;
	using AutoCAD;
	using Autodesk.AutoCAD.ApplicationServices.Core;
	using System.Collections.ObjectModel;
	using RedactionManager.UI.CheckTable;

	public partial class FormFactoryCollect : Window
	{
		public FormFactoryCollect()
		{
			this.InitializeComponent();
			// Only three grids get a DataContext here; the building list is not bound but copied
			// cell by cell into the ReoGrid worksheet by the building collector.
			this.Grid22.DataContext = MeldaVel.FormFactoryCollect.listFactory_JingjiInfo;
			this.Grid33.DataContext = MeldaVel.FormFactoryCollect.listFactory_RedLineInfo;
			this.Grid4.DataContext = MeldaVel.FormFactoryCollect.listFactory_DesignInfo;
			this.reoGridControl.Width = this.stack1.Width - 10.0;
			this.reoGridControl.Height = base.Height * 0.19;
			this.projectName.Text = "";
			// ClearData runs before load1 assigns worksheet, so on this first call the worksheet
			// row reset is skipped. The static collections are still emptied, which matters
			// because they are shared by every instance of the window.
			this.ClearData();
			Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
			// The COM AcadDocument is needed because the plot style table names are read through
			// the ActiveX layout object rather than the managed API.
			AcadDocument adoc = (AcadDocument)mdiActiveDocument.GetAcadDocument();
			string[] lists = adoc.ActiveLayout.GetPlotStyleTableNames();
			ComboStyleSheet.ItemsSource = lists;
			// This only sets the text shown by default; Button_output reads SelectedItem, so
			// export still asks for a style if no item ends up selected.
			ComboStyleSheet.Text = "monochrome.ctb";
			base.KeyDown += this.SignatureWindow_KeyDown;
			base.SizeChanged += this.MainWindow_Resize;
			// load1 builds the two header rows and assigns worksheet; ClearData and the building
			// collector depend on it having run.
			load1();
		}


		/// <summary>
		/// Keeps the four stacks at the window width and the sheet 10 units narrower and 19% of the
		/// window height. When maximized, fixed widths of 1940 and 1930 replace the width-based
		/// values set just above.
		/// </summary>
		private void MainWindow_Resize(object sender, EventArgs e)
		{
			this.stack1.Width = base.Width;
			this.stack12.Width = base.Width;
			this.stack2.Width = base.Width;
			this.stack3.Width = base.Width;
			this.reoGridControl.Width = this.stack1.Width - 10.0;
			this.reoGridControl.Height = base.Height * 0.19;
			if (base.WindowState == WindowState.Maximized)
			{
				this.stack1.Width = 1940.0;
				this.stack12.Width = 1940.0;
				this.stack2.Width = 1940.0;
				this.stack3.Width = 1940.0;
				this.reoGridControl.Width = 1930.0;
				this.reoGridControl.Height = base.Height * 0.19;
			}
		}
		/// <summary>
		/// Static so the collections outlive a single window and can be read by other classes;
		/// ClearData empties all four, and the design and indicator lists number their rows from
		/// the current Count.
		/// </summary>
		public static ObservableCollection<CNamesInfo> listFactory_BuildingInfo = new ObservableCollection<CNamesInfo>();
		public static ObservableCollection<CNamesInfo> listFactory_JingjiInfo = new ObservableCollection<CNamesInfo>();
		public static ObservableCollection<CPointInfo> listFactory_RedLineInfo = new ObservableCollection<CPointInfo>();
		public static ObservableCollection<CCoutInfo> listFactory_DesignInfo = new ObservableCollection<CCoutInfo>();
		/// <summary>
		/// Set from the project name box in Button_output and copied into the export data.
		/// </summary>
		public static string sProjectName;


		//清空数据：所有表打开窗口前要调用
		private void ClearData()
		{
			listFactory_BuildingInfo.Clear();
			// SetRows(2) keeps only the two header rows written by load1 and drops the data rows
			// from an earlier collection.
			if (worksheet != null)
				worksheet.SetRows(2);
			listFactory_JingjiInfo.Clear();
			listFactory_RedLineInfo.Clear();
			listFactory_DesignInfo.Clear();
			// m_arrTitleText is cleared with the lists because Collect_DesignInfo excludes its
			// entries, and stale entries from a previous run would otherwise be excluded again.
			m_arrTitleText.Clear();
		}
		//判断：没有必要的数据不能导出
		private bool IsHaveNullDatas()
		{
			// The design-info list is not checked, so export can go ahead without it; only the
			// building, indicator and red-line lists must be non-empty.
			if ((listFactory_BuildingInfo.Count == 0 || listFactory_JingjiInfo.Count == 0 || listFactory_RedLineInfo.Count == 0))
			{
				MessageBox.Show("【建构筑物一览表】、【经济技术指标表】、【用地红线】这三个表必须都有数据才可以导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Null until load1 runs in the constructor.
		/// </summary>
		Worksheet worksheet = null;

		/// <summary>
		/// Header texts taken from the building table; Collect_DesignInfo removes them, by handle,
		/// from its own search so a table heading is not read as a design note.
		/// </summary>
		List<DBText> m_arrTitleText = new List<DBText>();

		/// <summary>
		/// Filled by Collect_Grid1Info_building and read again by Collect_Grid2Info, so the
		/// indicator table can only be found after the building collector has grouped the lines. It
		/// keeps its previous value, null on a fresh window, when the building collector returns
		/// before grouping.
		/// </summary>
		List<List<GeolibAdapter.XDBBoundLine>> groupedLines = null;
		/// <summary>
		/// Viewport used to map model-space points into the current layout. Button_Click sets it
		/// when a layout is current, and the building and indicator collectors look it up lazily
		/// when it is still null.
		/// </summary>
		Autodesk.AutoCAD.DatabaseServices.Viewport m_vp = null;
		/// <summary>
		/// Default red-line layer name, replaced from the layer configuration in Button_Click
		/// before any red-line query runs.
		/// </summary>
		string m_strRedLineLayer = "用地红线";
		/// <summary>
		/// Writes a two-row header over 14 columns. Columns with one heading are merged down across
		/// rows 0 and 1. The three grouped headings in columns 5–6, 7–8 and 9–10 are merged across
		/// in row 0, with their two sub-headings in row 1. Three rows are set here; the building
		/// collector resizes the sheet to its own row count.
		/// </summary>
		void load1()
		{
			worksheet = this.reoGridControl.CurrentWorksheet;
			worksheet.SetSettings(WorksheetSettings.Edit_AllowAdjustRowHeight, false);
			worksheet.SetSettings(WorksheetSettings.Edit_Readonly, false);
			worksheet.SetRows(3);
			worksheet.SetCols(14);
			worksheet[0, 0] = "序号";
			worksheet[0, 1] = "名称";
			worksheet[0, 2] = "编号";
			worksheet[0, 3] = "占地面积\n   (m2)";
			worksheet[0, 4] = "总建筑面积\n    (m2)";
			worksheet[0, 5] = "建设规模(m2)";
			worksheet[1, 5] = "地上";
			worksheet[1, 6] = "地下";
			worksheet[0, 7] = "层数";
			worksheet[1, 7] = "地上";
			worksheet[1, 8] = "地下";
			worksheet[0, 9] = "高度(m)";
			worksheet[1, 9] = "地上";
			worksheet[1, 10] = "地下";
			worksheet[0, 11] = "长\n(m)";
			worksheet[0, 12] = "宽\n(m)";
			worksheet[0, 13] = "备注";
			worksheet.MergeRange("A0:A1");
			worksheet.MergeRange("B0:B1");
			worksheet.MergeRange("C0:C1");
			worksheet.MergeRange("D0:D1");
			worksheet.MergeRange("E0:E1");
			worksheet.MergeRange("F0:G0");
			worksheet.MergeRange("H0:I0");
			worksheet.MergeRange("J0:K0");
			worksheet.MergeRange("L0:L1");
			worksheet.MergeRange("M0:M1");
			worksheet.MergeRange("N0:N1");
			// Widens the name column (index 1), the total-area column (index 4) and the remarks
			// column (index 13); the other columns keep the default width.
			worksheet.SetColumnsWidth(1, 1, 202);
			worksheet.SetColumnsWidth(4, 1, 130);
			worksheet.SetColumnsWidth(13, 1, 150);
			//单独设置title部分：处理文字对齐和颜色
			worksheet.SetRangeStyles(
			"A0:U22",
			new WorksheetRangeStyle
			{
				Flag = PlainStyleFlag.HorizontalAlign,
				HAlign = ReoGridHorAlign.Center
			});
			// Alignment is applied as two separate range styles, each with only its own flag set,
			// so the vertical setting does not reset the horizontal one.
			worksheet.SetRangeStyles(
			"A0:U22",
			new WorksheetRangeStyle
			{
				Flag = PlainStyleFlag.VerticalAlign,
				VAlign = ReoGridVerAlign.Middle
			});
			// Grey background and bold light borders for the header range.
			worksheet.SetRangeStyles("A1:N2", new WorksheetRangeStyle()
			{
				Flag = PlainStyleFlag.BackColor,
				BackColor = System.Windows.Media.Color.FromRgb(240, 240, 240)
			});
			worksheet.SetRangeBorders("A1:N2", BorderPositions.All, new RangeBorderStyle
			{
				Color = System.Windows.Media.Color.FromRgb(220, 220, 220),
				Style = BorderLineStyle.BoldSolid
			});
		}


		private void PrintType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		/// <summary>
		/// Escape closes the window, which also fires Window_Closed.
		/// </summary>
		private void SignatureWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			bool is_Esc = e.Key == System.Windows.Input.Key.Escape;
			if (is_Esc)
			{
				if (this != null)
				{
					Close();
				}
			}
		}

		private void Window_Closed(object sender, EventArgs e)
		{

			Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
			// Queues the string on the active document's command line, to run asynchronously once
			// control returns to AutoCAD after the window has closed.
			doc.SendStringToExecute("(command ^C)\n", true, false, true);
		}

		//========================================================

		//建构筑物选最高的
		public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
		{
			List<string> strListBuilding = new List<string>();
			List<string> strListFloor = new List<string>();
			foreach (string content in strListContent)
			{
				DBText entityText = GetTargerText(sTextLayer, strTable, content); //名称

				// Each returned list holds the upper (or right) curve first and the lower (or
				// left) curve second; an entry is null when no curve qualifies on that side.
				List<Curve> CurveNameMinMax = GetNearrestLine(sPLineLayer, entityText, 1);
				List<Curve> CurveSequenceNumer = GetNearrestLine(sPLineLayer, entityText, 2);

				// Both top corners are the points on the line below the label that lie closest to
				// the start points of the two side lines; the side lines' end points complete the
				// quadrilateral.
				Point3d ptTopLeft = CurveNameMinMax[1].GetClosestPointTo(CurveSequenceNumer[0].StartPoint, false); //上一行底边线与左边线交点
				Point3d ptTopRight = CurveNameMinMax[1].GetClosestPointTo(CurveSequenceNumer[1].StartPoint, false);//上一行底边线与右边线交点

				//对构成闭合多边形的点集排序方向为顺时针
				Point3dCollection pts = new Point3dCollection(new Point3d[] { ptTopLeft, ptTopRight, CurveSequenceNumer[1].EndPoint, CurveSequenceNumer[0].EndPoint });
				if (content == "名称")
					strListBuilding = GetTextInEdge("PUB_TAB", pts, "Y");
				else
					strListFloor = GetTextInEdge("PUB_TAB", pts, "Y");
			}
			// Sorting a copy keeps strListFloor aligned with strListBuilding, so the index found
			// below still addresses the matching name.
			List<string> strSortList = new List<string>(strListFloor); //复制列表，防止改变text的顺序
			strSortList.Sort(delegate (string strLeft, string strRight)
			{
				// Sorts in descending order, so element 0 is the largest value. Double.Parse
				// throws FormatException on any non-numeric floor text.
				return Double.Parse(strRight).CompareTo(Double.Parse(strLeft));
			});
			//取数值最大的元素对应的名称和层数
			int index = strListFloor.IndexOf(strSortList[0]);
			List<string> objList = new List<string>();
			objList.Add(strListBuilding[index]);
			objList.Add(strListFloor[index]);
			return objList;
		}

		/// <summary>
		/// Returns the text that follows strContent in the row bounded by the lines just above and
		/// below the label, reading left to right. The result is empty when the label is missing,
		/// or when nothing follows it in that row.
		/// </summary>
		public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
		{
			DBText entityTest = GetTargerText(sTextLayer, strTable, strContent);
			if (entityTest == null)
				return "";
			List<Curve> curves = GetNearrestLine(sPLineLayer, entityTest, 1);
			// The quadrilateral runs along the upper curve from its start to its end, then back
			// along the lower curve from its end to its start, so the corners stay in one winding
			// order.
			Point3dCollection pts = new Point3dCollection(new Point3d[] { curves[0].StartPoint, curves[0].EndPoint, curves[1].EndPoint, curves[1].StartPoint }); //对构成闭合多边形的点集方向要一致，这里顺时针
			// Example: texts ["总建筑面积","12000","m2"] sorted by X give "12000" for the label
			// "总建筑面积".
			List<string> strListContent = GetTextInEdge("PUB_TAB", pts, "X");
			//插入到原来的文字里并返回
			return GetNextString(strListContent, strContent);
		}


		/// <summary>
		/// 获得目标文字实体（在所有文字中找到起始文字，再找与其距离最近的目标文字）
		/// </summary>
		/// <param name="sOriginalText">原始文字</param>
		/// <param name="sTargerText">目标文字</param>
		/// <returns>目标文字实体</returns>
		public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
		{

			List<DBText> arrTargerText = new List<DBText>();//存储搜集到的所有最终结果目标文字对象集合
			DBText entityDBText_start = null; //起始文字
			DBText entityDBText = null; //结果文字
			Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
			Database database = doc.Database;

			Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

			TypedValue[] tvs = new TypedValue[]
			{
					new TypedValue(0, "TEXT"),
			};

			SelectionFilter sf = new SelectionFilter(tvs);

			PromptSelectionResult ssPrompt = ed.SelectAll(sf);

			if (ssPrompt.Status == PromptStatus.OK)
			{
				ObjectId[] idArray = ssPrompt.Value.GetObjectIds();

				for (int i = 0; i < idArray.Length; i++)
				{
					// ObjectId.GetObject opens through the top transaction, so a transaction must
					// already be active when this runs.
					DBObject obj = idArray[i].GetObject(OpenMode.ForRead);
					if (obj == null)
						continue;
					DBText DBEntity = (DBText)obj;

					if (DBEntity.TextString == sOriginalText)//名称的dbtext
					{
						entityDBText_start = DBEntity;
						// A text equal to the start string is never also taken as a target, even
						// when both strings are the same.
						continue;
					}

					if (DBEntity.TextString == sTargerText)//约定的dbtext
					{
						arrTargerText.Add(DBEntity);
					}
				}
			}
			// Null when either the start text or every target is absent.
			if (arrTargerText.Count == 0 || entityDBText_start == null)
				return null;

			double minpitch = arrTargerText[0].Position.DistanceTo(entityDBText_start.Position); //先随便定义一个
			foreach (DBText item in arrTargerText)
			{
				// Because of the <= comparison, a later candidate at the same distance replaces an
				// earlier one.
				if (item.Position.DistanceTo(entityDBText_start.Position) <= minpitch)//选择距离小的
				{
					entityDBText = item;
					minpitch = item.Position.DistanceTo(entityDBText_start.Position);
				}
			}
			return entityDBText;
		}

		/// <summary>
		/// 获得目标线（在指定图层的线中找与文字最近的两条线）
		/// </summary>
		/// <param name="pText">目标文字</param>
		/// <param name="iType">要求点与文字最近线的关系 1 上下 2 左右</param>
		/// <returns></returns>
		public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
		{
			Curve entL = null; //上 右
			Curve entB = null; //下 左



			Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
			// DXF filter equivalent to (LWPOLYLINE on the layer) OR (LINE on the layer).
			TypedValue[] tvs = new TypedValue[]
			{
						new TypedValue((int)DxfCode.Operator, "<or"),
						new TypedValue((int)DxfCode.Operator, "<and"),
						new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
						new TypedValue((int)DxfCode.LayerName, sPLineLayer),
						new TypedValue((int)DxfCode.Operator, "and>"),
						new TypedValue((int)DxfCode.Operator, "<and"),
						new TypedValue((int)DxfCode.Start, "LINE"),
						new TypedValue((int)DxfCode.LayerName, sPLineLayer),
						new TypedValue((int)DxfCode.Operator, "and>"),
						new TypedValue((int)DxfCode.Operator, "or>"),
			};

			SelectionFilter sf = new SelectionFilter(tvs);
			PromptSelectionResult ssPrompt = ed.SelectAll(sf);

			Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
			Database database = doc.Database;

			if (ssPrompt.Status == PromptStatus.OK)
			{
				ObjectId[] idArray = ssPrompt.Value.GetObjectIds();

				using (Transaction acTrans = database.TransactionManager.StartTransaction())
				{
					for (int i = 0; i < idArray.Length; i++)
					{
						// Opens with openErased set to true, and every selected entity is cast to
						// Curve, which both entity types in the filter satisfy.
						Entity acEnt = (Entity)acTrans.GetObject(idArray[i], OpenMode.ForRead, true);//打开对象
						if (acEnt == null)
							continue;
						Curve entity = (Curve)acEnt;

						if (iType == 1)//上下
						{
							if ((entity.StartPoint.X < pText.Position.X && entity.EndPoint.X < pText.Position.X) || entity.StartPoint.X > pText.Position.X && entity.EndPoint.X > pText.Position.X)//起点和终点在文字同一侧
								continue;
							// These first-match assignments make sure entL or entB is non-null
							// before the distance comparison just below reads it for the same
							// side.
							if (entB == null && entity.StartPoint.Y <= pText.Position.Y) entB = entity;
							if (entL == null && entity.StartPoint.Y >= pText.Position.Y) entL = entity;
							if (entity.StartPoint.Y >= pText.Position.Y && entity.StartPoint.Y - pText.Position.Y <= entL.StartPoint.Y - pText.Position.Y) //找上边最近线
								entL = entity;
							else if (entity.StartPoint.Y <= pText.Position.Y && pText.Position.Y - entity.StartPoint.Y <= pText.Position.Y - entB.StartPoint.Y)//找下边最近线
								entB = entity;
						}
						if (iType == 2)//左右
						{
							if ((entity.StartPoint.Y < pText.Position.Y && entity.EndPoint.Y < pText.Position.Y) || entity.StartPoint.Y > pText.Position.Y && entity.EndPoint.Y > pText.Position.Y)//起点和终点在文字同一侧
								continue;
							if (entB == null && entity.StartPoint.X <= pText.Position.X) entB = entity;
							if (entL == null && entity.StartPoint.X >= pText.Position.X) entL = entity;
							if (entity.StartPoint.X >= pText.Position.X && entity.StartPoint.X - pText.Position.X <= entL.StartPoint.X - pText.Position.X) //找右边最近线
								entL = entity;
							else if (entity.StartPoint.X <= pText.Position.X && pText.Position.X - entity.StartPoint.X <= pText.Position.X - entB.StartPoint.X)//找左边最近线
								entB = entity;
						}
					}
				}
			}
			// Either element may be null when no curve lies on that side; callers index into the
			// list directly.
			return new List<Curve> { entL, entB };
		}

		/// <summary>
		/// 图框内获得相应的中文文字并排序
		/// </summary>
		/// <param name="sTextLayer"></param>
		/// <param name="ptsCrossing"></param>
		/// <param name="strSortBy"></param>
		/// <returns></returns>
		public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, string strSortBy = "X")
		{
			List<string> objString = new List<string>();
			List<DBText> objText = new List<DBText>();
			TypedValue[] tvs = new TypedValue[]
			{
					new TypedValue((int) DxfCode.Start, "TEXT"),
					new TypedValue((int)DxfCode.LayerName, sTextLayer),
			};
			SelectionFilter sf = new SelectionFilter(tvs);
			Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
			// A window-polygon selection only takes entities lying entirely inside the polygon, so
			// text crossing a table line is not returned.
			PromptSelectionResult ssPrompt = ed.SelectWindowPolygon(ptsCrossing, sf);

			if (ssPrompt.Status == PromptStatus.OK)
			{
				ObjectId[] idArray = ssPrompt.Value.GetObjectIds();

				for (int i = 0; i < idArray.Length; i++)
				{
					DBObject obj = idArray[i].GetObject(OpenMode.ForRead);
					if (obj == null)
						continue;
					DBText DBEntity = (DBText)obj;
					objText.Add(DBEntity);
				}
			}
			//排序
			if (strSortBy == "X")
			{
				objText.Sort((a, b) =>
					{
						return a.Position.X.CompareTo(b.Position.X);
					}
				);
			}
			else if (strSortBy == "Y")
			{
				objText.Sort((a, b) =>
				{
					return b.Position.Y.CompareTo(a.Position.Y);
				}
				);
			}
			foreach (DBText dbt in objText)
			{
				objString.Add(dbt.TextString);
			}
			return objString;
		}

		/// <summary>
		/// 返回字符串集合中指定字符串的后一个元素
		/// </summary>
		/// <param name="listTextString">字符串集合</param>
		/// <param name="strText">指定文字</param>
		/// <returns>目标字符串</returns>
		public string GetNextString(List<string> listTextString, string strText)
		{
			// Example: ["A","B","C"] with "B" gives "C". "C" (last) and any absent string give an
			// empty string. Only the first occurrence of a duplicate is used.
			int index = listTextString.IndexOf(strText);
			if (index > -1 && index < listTextString.Count - 1)
			{
				return listTextString[index + 1];
			}
			return string.Empty;
		}

		/// <summary>
		/// Parses the building list table into listFactory_BuildingInfo and the worksheet. It finds
		/// the title text, groups the lines and picks the table, then locates each header and
		/// narrows its column range. Each name text then defines a row band, and every other
		/// column's text is read within that band. Each missing header writes a message and stops
		/// the method, so the rows already added stay in place.
		/// </summary>
		public void Collect_Grid1Info_building()
		{
			// "*" is passed as the content pattern to the CommonDeal text, line and polyline
			// queries.
			string strContentText = @"*";
			// The current layout name is passed as the layout argument of the queries, and is
			// tested for "Model" to tell model space from a layout.
			string strLayerName = LayoutManager.Current.CurrentLayout;

			Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;

			// Texts from the window selection the user made in Button_Click.
			List<DBText> objInfo = CommonDeal.GetTextCommonByWindow(strContentText, strLayerName);
			if (!LayoutManager.Current.CurrentLayout.Contains("Model"))
			{
				//若为空：在布局环境下，框选的时候没有把视口也选择进去
				if (m_vp == null)
				{
					m_vp = CommonDeal.GetVPortByPositon();
					if (m_vp == null)
					{
						mdiActiveDocument.Editor.WriteMessage(@"搜集异常：当前布局环境，无法找到对应的视口，定位可能不准确！" + '\n');
					}
				}
			}

			//如果搜集不到，则搜索模型空间
			DBText textVal = objInfo.Find(s => s.TextString.Equals("建构筑物一览表"));
			// The title is looked for first in the selection and then, from a layout, among
			// model-space text; when it is found there, objInfo is replaced by the model-space
			// texts as well.
			if (textVal == null)
			{
				if (!LayoutManager.Current.CurrentLayout.Contains("Model"))
				{
					objInfo = CommonDeal.GetTextCommon(strContentText, "Model");
					textVal = objInfo.Find(s => s.TextString.Equals("建构筑物一览表"));
				}
				if (textVal == null)
				{
					mdiActiveDocument.Editor.WriteMessage(@"搜集异常：搜集【建构筑物一览表】，没有【建构筑物一览表】文字构件！" + '\n');
					return;
				}

			}

			/////////////////////////////////////线分类////////////////////////////////////////////

			List<GeolibAdapter.XDBBoundLine> ptLines = new List<GeolibAdapter.XDBBoundLine>();

			//每一层的直线
			List<Line> curves = new List<Line>();
			curves = CommonDeal.GetLineCommon(strContentText, strLayerName);

			//每一层PL
			List<Polyline> curves1 = CommonDeal.GetPlines(true, strContentText, strLayerName, "");

			//整理线待分组
			List<GeolibAdapter.XDBBoundLine> list1 = new List<GeolibAdapter.XDBBoundLine>();
			List<GeolibAdapter.XDBBoundLine> list2 = new List<GeolibAdapter.XDBBoundLine>();
			// Lines and polylines are converted to the same bound-line type so that both can be
			// grouped together.
			CommonDeal.TransLine2XDBBoundLine(curves, list1);
			CommonDeal.TransPLine2XDBBoundLine(curves1, list2, true);
			ptLines.AddRange(list1);
			ptLines.AddRange(list2);
			//线分组
			groupedLines = LineGrouping.GroupLines(ptLines);
			// Groups are filtered with a threshold of 3. With no groups left the method returns
			// and groupedLines stays empty for Collect_Grid2Info too.
			LineGrouping.RemoveSmallGroups(ref groupedLines, 3);
			if (groupedLines.Count == 0) return;
			/////////////////////////////////////线分类结束////////////////////////////////////////////

			//1.计算列表框位置
			double left = 0, right = 0, minY = 0, maxY = 0;
			// The group nearest to the title text is taken as this table; its extents give the
			// outer bounds used by every column search below.
			List<GeolibAdapter.XDBBoundLine> lines = LineGrouping.FindNearestGroup(textVal.Position, groupedLines);
			var pair = new Pair<double, double>(maxY, minY);
			pair = LineGrouping.GetMinMaxFromGroup(lines);
			// GetMinMaxFromGroup returns the larger Y first and the smaller second, while the X
			// version returns left first.
			maxY = pair.First;
			minY = pair.Second;
			var pair1 = new Pair<double, double>(minY, maxY);
			pair1 = LineGrouping.GetMinMaxXFromGroup(lines);
			left = pair1.First;
			right = pair1.Second;
			//分离横线和竖线
			List<GeolibAdapter.XDBBoundLine> linesH = new List<GeolibAdapter.XDBBoundLine>();
			List<GeolibAdapter.XDBBoundLine> linesV = new List<GeolibAdapter.XDBBoundLine>();
			// The horizontal set is passed to every GetLeftRightRange call and the vertical set to
			// GetUpDownRange when row bands are found.
			foreach (GeolibAdapter.XDBBoundLine line in lines)
			{
				if (MathKit.IsLineHorizal(line))
					linesH.Add(line);
				else
					linesV.Add(line);
			}
			//先找序号列搜集序号内容
			List<DBText> objText = new List<DBText>();
			CommonDeal.CollectTextInRange(left, right, minY, maxY, objInfo, objText);
			// From here on only text inside the table's outer rectangle is considered.
			objInfo = objText;

			// Passing true removes the found header from objInfo, so it cannot be collected again
			// as cell content.
			DBText textNum = GetNearTextByName(textVal, objInfo, "序号", true);
			if (textNum == null)
			{
				mdiActiveDocument.Editor.WriteMessage(@"搜集异常：搜集【建构筑物一览表】，没有【序号】文字构件！" + '\n');
				return;
			}

			Point3d ptMin = textNum.Bounds.Value.MinPoint;
			Point3d ptMax = textNum.Bounds.Value.MaxPoint;
			// The table width is passed as the limit of each GetLeftRightRange call, and the
			// header text height sets the margin for the rows.
			var lineheight_base = right - left; //表格宽度
			var textheight_base = ptMax.Y - ptMin.Y;//基础文字高度

			//算出序列号列
			List<DBText> textSequenceNum = new List<DBText>();
			//工作表序列号列
			if (!CommonDeal.GetLeftRightRange(linesH, textNum, ref left, ref right, lineheight_base)) return;
			CommonDeal.CollectTextInRange(left, right, minY, maxY, objInfo, textSequenceNum);
			if (textSequenceNum.Count == 0)
			{
				mdiActiveDocument.Editor.WriteMessage(@"搜集异常：搜集【建构筑物一览表】，搜集【序号】所在列为空！" + '\n');
				return;
			}
			// Example: a "序号" header with its bottom at Y 200 and height 3.5 gives minY = 200 −
			// 0.35 = 199.65. That value replaces the table bound for all the columns collected
			// after the sequence column.
			minY = textNum.Bounds.Value.MinPoint.Y - textheight_base * 0.1;
			DBText textName = CommonDeal.GetNearTextByPoint(textVal.Position, objInfo, "名称", -1, false, -1, true);
			if (textName == null)
			{
				mdiActiveDocument.Editor.WriteMessage(@"搜集异常：搜集【建构筑物一览表】，没有【名称】文字构件！" + '\n');
				return;
			}
			List<DBText> textCNames = new List<DBText>(); //名称列
			if (!CommonDeal.GetLeftRightRange(linesH, textName, ref left, ref right, lineheight_base)) return;
			CommonDeal.CollectTextInRange(left, right, minY, maxY, objInfo, textCNames);

			DBText textNumber = CommonDeal.GetNearTextByPoint(textVal.Position, objInfo, "编号", -1, false, -1, true);
			if (textNumber == null)
			{
				mdiActiveDocument.Editor.WriteMessage(@"搜集异常：搜集【建构筑物一览表】，没有【编号】文字构件！" + '\n');
				return;
			}
			List<DBText> textEncoding = new List<DBText>();
			if (!CommonDeal.GetLeftRightRange(linesH, textNumber, ref left, ref right, lineheight_base)) return;
			CommonDeal.CollectTextInRange(left, right, minY, maxY, objInfo, textEncoding);

			DBText textOP = CommonDeal.GetNearTextByPoint(textVal.Position, objInfo, "占地面积", -1, false, -1, true);
			if (textOP == null)
			{
				mdiActiveDocument.Editor.WriteMessage(@"搜集异常：搜集【建构筑物一览表】，没有【占地面积】文字构件！" + '\n');
				return;
			}
			List<DBText> textOPA = new List<DBText>();
			if (!CommonDeal.GetLeftRightRange(linesH, textOP, ref left, ref right, lineheight_base)) return;
			CommonDeal.CollectTextInRange(left, right, minY, maxY, objInfo, textOPA);

			DBText textTA = CommonDeal.GetNearTextByPoint(textVal.Position, objInfo, "总建筑面积", -1, false, -1, true);
			if (textTA == null)
			{
				mdiActiveDocument.Editor.WriteMessage(@"搜集异常：搜集【建构筑物一览表】，没有【总建筑面积】文字构件！" + '\n');
				return;
			}
			List<DBText> textOTA = new List<DBText>();
			if (!CommonDeal.GetLeftRightRange(linesH, textTA, ref left, ref right, lineheight_base)) return;
			CommonDeal.CollectTextInRange(left, right, minY, maxY, objInfo, textOTA);

			DBText textLength = CommonDeal.GetNearTextByPoint(textVal.Position, objInfo, "长", -1, false, -1, true);
			if (textLength == null)
			{
				mdiActiveDocument.Editor.WriteMessage(@"搜集异常：搜集【建构筑物一览表】，没有【长】文字构件！" + '\n');
				return;
			}

			List<DBText> textLong = new List<DBText>();
			if (!CommonDeal.GetLeftRightRange(linesH, textLength, ref left, ref right, lineheight_base)) return;
			CommonDeal.CollectTextInRange(left, right, minY, maxY, objInfo, textLong);

			DBText textWidth = CommonDeal.GetNearTextByPoint(textVal.Position, objInfo, "宽", -1, false, -1, true);
			if (textWidth == null)
			{
				mdiActiveDocument.Editor.WriteMessage(@"搜集异常：搜集【建构筑物一览表】，没有【宽】文字构件！" + '\n');
				return;
			}

			List<DBText> textWide = new List<DBText>();
			if (!CommonDeal.GetLeftRightRange(linesH, textWidth, ref left, ref right, lineheight_base)) return;
			CommonDeal.CollectTextInRange(left, right, minY, maxY, objInfo, textWide);
			DBText textRemarks = CommonDeal.GetNearTextByPoint(textVal.Position, objInfo, "备注", -1, false, -1, true);
			if (textRemarks == null)
			{
				mdiActiveDocument.Editor.WriteMessage(@"搜集异常：搜集【建构筑物一览表】，没有【备注】文字构件！" + '\n');
				return;
			}

			List<DBText> textPS = new List<DBText>();// textRemarks
			if (!CommonDeal.GetLeftRightRange(linesH, textRemarks, ref left, ref right, lineheight_base)) return;
			CommonDeal.CollectTextInRange(left, right, minY, maxY, objInfo, textPS);

			////再找title列搜集文字部分
			DBText textBASD = GetNearTextByName(textVal, objInfo, "建设规模", true);
			if (textBASD == null)
			{
				mdiActiveDocument.Editor.WriteMessage(@"搜集异常：搜集【建构筑物一览表】，没有【建设规模】文字构件！" + '\n');
				return;
			}
			// Only the 建设规模 heading is recorded for exclusion from the design-note search.
			m_arrTitleText.Add(textBASD);

			DBText textBAS = GetNearTextByName(textBASD, objInfo, "地上", true);
			if (textBAS == null)
			{
				mdiActiveDocument.Editor.WriteMessage(@"搜集异常：搜集【建构筑物一览表】，没有【地上】文字构件！" + '\n');
				return;
			}

			DBText textBBS = GetNearTextByName(textBASD, objInfo, "地下", true);
			if (textBBS == null)
			{
				mdiActiveDocument.Editor.WriteMessage(@"搜集异常：搜集【建构筑物一览表】，没有【地下】文字构件！" + '\n');
				return;
			}

			DBText textNLS = GetNearTextByName(textVal, objInfo, "层数", true);
			if (textNLS == null)
			{
				mdiActiveDocument.Editor.WriteMessage(@"搜集异常：搜集【建构筑物一览表】，没有【层数】文字构件！" + '\n');
				return;
			}

			DBText textFS = GetNearTextByName(textNLS, objInfo, "地上", true);
			if (textFS == null)
			{
				mdiActiveDocument.Editor.WriteMessage(@"搜集异常：搜集【建构筑物一览表】，没有【地上】文字构件！" + '\n');
				return;
			}

			DBText textBS = GetNearTextByName(textNLS, objInfo, "地下", true);
			if (textBS == null)
			{
				mdiActiveDocument.Editor.WriteMessage(@"搜集异常：搜集【建构筑物一览表】，没有【地下】文字构件！" + '\n');
				return;
			}

			DBText textH = GetNearTextByName(textVal, objInfo, "高度", true);
			if (textH == null)
			{
				mdiActiveDocument.Editor.WriteMessage(@"搜集异常：搜集【建构筑物一览表】，没有【高度】文字构件！" + '\n');
				return;
			}

			DBText textFH = GetNearTextByName(textH, objInfo, "地上", true);
			if (textFH == null)
			{
				mdiActiveDocument.Editor.WriteMessage(@"搜集异常：搜集【建构筑物一览表】，没有【地上】文字构件！" + '\n');
				return;
			}

			DBText textBH = GetNearTextByName(textH, objInfo, "地下", true);
			if (textBH == null)
			{
				mdiActiveDocument.Editor.WriteMessage(@"搜集异常：搜集【建构筑物一览表】，没有【地下】文字构件！" + '\n');
				return;
			}
			//地上
			List<DBText> textTS = new List<DBText>();
			List<DBText> textBAS_S = new List<DBText>();
			if (!CommonDeal.GetLeftRightRange(linesH, textBAS, ref left, ref right, lineheight_base)) return;
			CommonDeal.CollectTextInRange(left, right, minY, maxY, objInfo, textTS);
			//地下
			if (!CommonDeal.GetLeftRightRange(linesH, textBBS, ref left, ref right, lineheight_base)) return;
			CommonDeal.CollectTextInRange(left, right, minY, maxY, objInfo, textBAS_S);

			//地上
			List<DBText> textFS_S = new List<DBText>();
			List<DBText> textBS_S = new List<DBText>();
			if (!CommonDeal.GetLeftRightRange(linesH, textFS, ref left, ref right, lineheight_base)) return;
			CommonDeal.CollectTextInRange(left, right, minY, maxY, objInfo, textFS_S);
			//地下
			if (!CommonDeal.GetLeftRightRange(linesH, textBS, ref left, ref right, lineheight_base)) return;
			CommonDeal.CollectTextInRange(left, right, minY, maxY, objInfo, textBS_S);

			//地上
			List<DBText> textFH_S = new List<DBText>();
			List<DBText> textBH_S = new List<DBText>();
			if (!CommonDeal.GetLeftRightRange(linesH, textFH, ref left, ref right, lineheight_base)) return;
			CommonDeal.CollectTextInRange(left, right, minY, maxY, objInfo, textFH_S);
			//地下
			if (!CommonDeal.GetLeftRightRange(linesH, textBH, ref left, ref right, lineheight_base)) return;
			CommonDeal.CollectTextInRange(left, right, minY, maxY, objInfo, textBH_S);

			//开始填充Grid
			int row = textCNames.Count + 2;
			worksheet.SetRows(row);
			// Every text matching "构筑物名称" in the drawing; a building's location is taken from the
			// first one whose string contains the row name.
			List<DBText> objnames = CommonDeal.GetTextCommon("构筑物名称", "");
			int index = 2;
			foreach (DBText item in textCNames)
			{
				String str1;

				Point3d pt1 = item.Bounds.Value.MinPoint;
				Point3d pt2 = item.Bounds.Value.MaxPoint;
				// Example: name bounds from Y 100 to 103.5 give height 3.5, top = 99.3 and bottom
				// = 104.2. GetUpDownRange then adjusts them against the vertical set, with a limit
				// of 35, and a false result skips that name.
				double height = pt2.Y - pt1.Y;
				double top = pt1.Y - height * 0.2;
				double bottom = pt2.Y + height * 0.2;
				if (!CommonDeal.GetUpDownRange(linesV, item, ref bottom, ref top, height * 10))
					continue;

				str1 = item.TextString;
				string str3 = CommonDeal.Collect_CellInfo(top, bottom, textSequenceNum);
				// Remarks may be split over several text objects, so all fragments touching the
				// band are joined instead of taking a single cell value.
				string str4 = GetMergeCellInfo(top, bottom, textPS);
				XYZPoint xyz = new XYZPoint();
				DBText buildtext = objnames.Find(tt => tt.TextString.Contains(str1));
				if (buildtext != null)
				{
					// Point is first mapped to display coordinates and then through m_vp into the
					// layout; when no matching text exists the location stays at the default
					// XYZPoint.
					Point3d pfs1 = TransModelSpacePoint.tran2dcs(buildtext.Position);
					xyz = MathKit.Trans2XYZPoint(CommonDeal.TransToLayout_3d(m_vp, pfs1));
				}

				string str5 = CommonDeal.Collect_CellInfo(top, bottom, textEncoding);
				string str6 = CommonDeal.Collect_CellInfo(top, bottom, textOPA);
				string str7 = CommonDeal.Collect_CellInfo(top, bottom, textOTA);
				string str8 = CommonDeal.Collect_CellInfo(top, bottom, textTS);
				string str9 = CommonDeal.Collect_CellInfo(top, bottom, textBAS_S);
				string str10 = CommonDeal.Collect_CellInfo(top, bottom, textFS_S);
				string str11 = CommonDeal.Collect_CellInfo(top, bottom, textBS_S);
				string str12 = CommonDeal.Collect_CellInfo(top, bottom, textFH_S);
				string str13 = CommonDeal.Collect_CellInfo(top, bottom, textBH_S);
				string str14 = CommonDeal.Collect_CellInfo(top, bottom, textLong);
				string str15 = CommonDeal.Collect_CellInfo(top, bottom, textWide);
				//插入到映射表和总表中
				listFactory_BuildingInfo.Add(new CNamesInfo
				{
					index = str3,
					name1 = str1,
					name2 = str5,
					name3 = str6,
					name4 = str7,
					name5 = str8,
					name6 = str9,
					name7 = str10,
					name8 = str11,
					name9 = str12,
					name10 = str13,
					name11 = str14,
					name12 = str15,
					name13 = str4,
					ptlocation = xyz,
					State = "0",
				});
				// State is created as "0" and then recomputed by IsOk from the filled fields of
				// the entry just added.
				var res = listFactory_BuildingInfo.Last();
				listFactory_BuildingInfo.Last().State = IsOk(ref res);
				//grid  
				worksheet[index, 0] = listFactory_BuildingInfo.Count.ToString();
				worksheet[index, 1] = str1;
				worksheet[index, 2] = str5;
				worksheet[index, 3] = str6;
				worksheet[index, 4] = str7;
				worksheet[index, 5] = str8;
				worksheet[index, 6] = str9;
				worksheet[index, 7] = str10;
				worksheet[index, 8] = str11;
				worksheet[index, 9] = str12;
				worksheet[index, 10] = str13;
				worksheet[index, 11] = str14;
				worksheet[index, 12] = str15;
				worksheet[index, 13] = str4;
				index++;
			}
		}

		/// <summary>
		/// Returns "1" as soon as any of name2 through name13 differs from the empty string,
		/// otherwise "0". The name and index fields are not considered. A null field also counts as
		/// filled, since null is not equal to "".
		/// </summary>
		string IsOk(ref CNamesInfo info)
		{
			string result = "0";
			if (info.name2 != "")
				return "1";
			if (info.name3 != "")
				return "1";
			if (info.name4 != "")
				return "1";
			if (info.name5 != "")
				return "1";
			if (info.name6 != "")
				return "1";
			if (info.name7 != "")
				return "1";
			if (info.name8 != "")
				return "1";
			if (info.name9 != "")
				return "1";
			if (info.name10 != "")
				return "1";
			if (info.name11 != "")
				return "1";
			if (info.name12 != "")
				return "1";
			if (info.name13 != "")
				return "1";
			return result;
		}

		#region 搜集设计说明
		/// <summary>
		/// Finds four design-note items by the substring each contains. A single-line DBText match
		/// is used as it stands. An MText match is cut after a marker character. Each item is added
		/// only when found, and its index is the list count plus one, so numbering follows the
		/// order of addition without gaps.
		/// </summary>
		public void Collect_DesignInfo()
		{
			string strContentText = @"*";

			List<DBText> objInfo = CommonDeal.GetTextCommonByWindow(strContentText, LayoutManager.Current.CurrentLayout);
			// Removes the recorded table headings, compared by entity handle through
			// ProductComparer.
			List<DBText> objInfo1 = objInfo.Except(m_arrTitleText, new ProductComparer()).ToList();
			List<MText> mtextInfo = CommonDeal.GetMTextCommon(strContentText, "");
			// All MText in the drawing, reduced to those that fall in the viewport window when
			// m_vp is set.
			mtextInfo = CommonDeal.GetMTextByVPortWindow(mtextInfo, m_vp);
			List<CMTextInfo> mtextInfo1 = new List<CMTextInfo>();
			foreach (MText item in mtextInfo)
			{
				string sContent = item.Contents;
				sContent = sContent.Trim();
				sContent = sContent.Replace("DN", "");
				string[] del = { "\\P" };
				// "\P" is the MText paragraph break, so each paragraph becomes a separate
				// candidate; "DN" is removed from the whole content first.
				string[] _arr = sContent.Split(del, StringSplitOptions.RemoveEmptyEntries);
				foreach (string item2 in _arr)
				{
					if (item2.Contains("\\"))
					{
						// Drops everything up to the first ';' after the last backslash, removing
						// a leading format code such as a font switch. When no ';' follows,
						// IndexOf gives −1 and Remove(0, 0) leaves the segment whole.
						int index1 = item2.LastIndexOf("\\");
						int index2 = item2.IndexOf(";", index1);
						string str1 = item2.Remove(0, index2 + 1);
						mtextInfo1.Add(new CMTextInfo
						{
							TextString = str1,
							Position = TransModelSpacePoint.tran2dcs(item.Location)
						});
					}
					else
					{
						mtextInfo1.Add(new CMTextInfo
						{
							TextString = item2,
							Position = TransModelSpacePoint.tran2dcs(item.Location)
						});
					}
				}
			}

			// Length > 4 excludes a bare "建设规模" heading; it also guarantees that the index access
			// to the second character below stays in range.
			DBText textVal = objInfo1.Find(tt => tt.TextString.Contains("建设规模") && tt.TextString.Length > 4);
			if (textVal != null)
			{
				string strContent = textVal.TextString;
				if (strContent[1] == '.' || (strContent[0] >= '1' && strContent[0] <= '9'))
				{
					// Drops a two-character list prefix: "1.建设规模：…" becomes "建设规模：…". The check is
					// on the second character being '.' or the first being a digit 1–9.
					strContent = strContent.Substring(2);
				}
				listFactory_DesignInfo.Add(new CCoutInfo
				{
					index = (listFactory_DesignInfo.Count + 1),
					name = "建设规模",
					content = strContent,
					State = strContent != "" ? "1" : "0",
					location = MathKit.Trans2XYZPoint(TransModelSpacePoint.tran2dcs(textVal.Position)),
				});
			}
			else
			{
				CMTextInfo textVal1 = mtextInfo1.Find(tt => tt.TextString.Contains("建设规模") && tt.TextString.Length > 4);
				if (textVal1 != null)
				{
					string strContent = textVal1.TextString;
					if (strContent[1] == '.' || (strContent[0] >= '1' && strContent[0] <= '9'))
					{
						strContent = strContent.Substring(2);
					}
					listFactory_DesignInfo.Add(new CCoutInfo
					{
						index = (listFactory_DesignInfo.Count + 1),
						name = "建设规模",
						content = strContent,
						State = textVal1.TextString != "" ? "1" : "0",
						location = MathKit.Trans2XYZPoint(textVal1.Position),
					});
				}
			}

			//设计抗震设防烈度
			textVal = objInfo1.Find(tt => tt.TextString.Contains("设计抗震设防烈度"));
			if (textVal != null)
			{
				string strContent = textVal.TextString;
				strContent = strContent.Trim();
				listFactory_DesignInfo.Add(new CCoutInfo
				{
					index = (listFactory_DesignInfo.Count + 1),
					name = "设计抗震设防烈度",
					content = strContent,
					State = strContent != "" ? "1" : "0",
					location = MathKit.Trans2XYZPoint(TransModelSpacePoint.tran2dcs(textVal.Position)),
				});

			}
			else
			{
				CMTextInfo textVal1 = mtextInfo1.Find(tt => tt.TextString.Contains("设计抗震设防烈度"));
				if (textVal1 != null)
				{
					string str1 = textVal1.TextString;
					str1 = str1.Trim();
					str1 = str1.Replace("。", "");
					// Example: "设计抗震设防烈度：7度" has its first 度 at index 7. Skipping it and the colon
					// with Substring(9) leaves "7度". The bound index ≤ Length − 2 allows an empty
					// result, which sets State to "0".
					int index1 = str1.IndexOf("度");
					if (index1 > 0 && index1 <= str1.Length - 2)
					{
						str1 = str1.Substring(index1 + 2);
						listFactory_DesignInfo.Add(new CCoutInfo
						{
							index = (listFactory_DesignInfo.Count + 1),
							name = "设计抗震设防烈度",
							content = str1,
							State = str1 != "" ? "1" : "0",
							location = MathKit.Trans2XYZPoint(textVal1.Position),
						});
					}
				}
			}

			//建构筑物设计使用年限
			textVal = objInfo1.Find(tt => tt.TextString.Contains("使用年限"));
			if (textVal != null)
			{
				string strContent = textVal.TextString;
				strContent = strContent.Trim();
				listFactory_DesignInfo.Add(new CCoutInfo
				{
					index = (listFactory_DesignInfo.Count + 1)
					,
					name = "建构筑物设计使用年限",
					content = strContent,
					State = strContent != "" ? "1" : "0",
					location = MathKit.Trans2XYZPoint(TransModelSpacePoint.tran2dcs(textVal.Position)),
				});
			}
			else
			{
				CMTextInfo textVal1 = mtextInfo1.Find(tt => tt.TextString.Contains("使用年限"));
				if (textVal1 != null)
				{
					string str1 = textVal1.TextString;
					str1 = str1.Trim();
					str1 = str1.Replace("。", "");
					// Example: "设计使用年限：50年" has 限 at index 5, so Substring(7) gives "50年". The
					// bound Length − 3 leaves at least one character.
					int index1 = str1.IndexOf("限");
					if (index1 > 0 && index1 <= str1.Length - 3)
					{
						str1 = str1.Substring(index1 + 2);
						listFactory_DesignInfo.Add(new CCoutInfo
						{
							index = (listFactory_DesignInfo.Count + 1)
							,
							name = "建构筑物设计使用年限",
							content = str1,
							State = str1 != "" ? "1" : "0",
							location = MathKit.Trans2XYZPoint(textVal1.Position),
						});
					}
				}
			}
			//安全等级
			textVal = objInfo1.Find(tt => tt.TextString.Contains("安全等级"));
			if (textVal != null)
			{
				string strContent = textVal.TextString;
				strContent = strContent.Trim();
				listFactory_DesignInfo.Add(new CCoutInfo
				{
					index = (listFactory_DesignInfo.Count + 1),
					name = "安全等级",
					content = strContent,
					State = strContent != "" ? "1" : "0",
					location = MathKit.Trans2XYZPoint(TransModelSpacePoint.tran2dcs(textVal.Position)),
				});
			}
			else
			{
				CMTextInfo textVal1 = mtextInfo1.Find(tt => tt.TextString.Contains("安全等级"));
				if (textVal1 != null)
				{
					string str1 = textVal1.TextString;
					str1 = str1.Trim();
					str1 = str1.Replace("。", "");
					// Example: "安全等级：二级" has its first 级 at index 3, so Substring(5) gives "二级".
					int index1 = str1.IndexOf("级");
					if (index1 > 0 && index1 <= str1.Length - 3)
					{
						str1 = str1.Substring(index1 + 2);
						listFactory_DesignInfo.Add(new CCoutInfo
						{
							index = (listFactory_DesignInfo.Count + 1),
							name = "安全等级",
							content = str1,
							State = str1 != "" ? "1" : "0",
							location = MathKit.Trans2XYZPoint(textVal1.Position),
						});
					}
				}
			}
		}

		/// <summary>
		/// One MText paragraph, with its text already stripped of format codes and the parent
		/// MText's position mapped to display coordinates.
		/// </summary>
		private class CMTextInfo
		{
			public string TextString { get; set; }

			public Point3d Position { get; set; }
		}

		/// <summary>
		/// Equals compares handles and GetHashCode hashes the ObjectId. For entities of the same
		/// database both identify the same object, which keeps Except consistent.
		/// </summary>
		private class ProductComparer : IEqualityComparer<DBText>
		{
			public bool Equals(DBText x, DBText y)
			{
				return x.Handle == y.Handle;
			}

			public int GetHashCode(DBText obj)
			{
				return obj.Id.GetHashCode();
			}
		}
		#endregion

		/// <summary>
		/// Joins every text in listText whose middle, insertion point, bottom or top Y lies
		/// strictly between dMin and dMax. The texts are joined in the order given by DBTextSorter
		/// with a tolerance of 0.5, with no separator. Example: a band from 99.3 to 104.2 takes a
		/// fragment spanning 98–101, because its top at 101 lies inside. Returns an empty string
		/// when nothing overlaps.
		/// </summary>
		public string GetMergeCellInfo(double dMin, double dMax, List<DBText> listText)
		{
			string strInfo = "";
			List<DBText> listContent = new List<DBText>();
			foreach (DBText entText in listText)
			{
				Point3d ptMin = entText.Bounds.Value.MinPoint;
				Point3d ptMax = entText.Bounds.Value.MaxPoint;
				Point3d ptMid = MathKit.GetMidPoint3d(ptMin, ptMax);

				if ((ptMid.Y > dMin && ptMid.Y < dMax) ||
					(entText.Position.Y > dMin && entText.Position.Y < dMax) ||
					(ptMin.Y > dMin && ptMin.Y < dMax) || (ptMax.Y > dMin && ptMax.Y < dMax))
				{
					listContent.Add(entText);
				}
			}
			DBTextSorter sorter = new DBTextSorter();
			List<DBText> dataCopy = sorter.Sort(listContent, 0.5);
			foreach (DBText entText in dataCopy)
			{
				String str = entText.TextString;
				strInfo += str;
			}
			return strInfo;
		}
		#region 搜集经济技术指标表


		/// <summary>
		/// Parses the economic and technical indicator table into listFactory_JingjiInfo. It uses
		/// the line groups left by the building collector, and the rows are driven by the texts
		/// under the "序号" header. Every row gets the same location: the centre of the box around
		/// the sequence and name positions. Missing headers end the method quietly, without a
		/// message.
		/// </summary>
		public void Collect_Grid2Info()
		{
			Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;

			string strContentText = @"*";
			string strLayerName = LayoutManager.Current.CurrentLayout;
			List<DBText> objInfo = new List<DBText>();
			objInfo = CommonDeal.GetTextCommonByWindow(strContentText, strLayerName);
			if (!LayoutManager.Current.CurrentLayout.Contains("Model"))
			{
				//若为空：在布局环境下，框选的时候没有把视口也选择进去
				if (m_vp == null)
				{
					m_vp = CommonDeal.GetVPortByPositon();
					if (m_vp == null)
					{
						mdiActiveDocument.Editor.WriteMessage(@"搜集异常：当前布局环境，无法找到对应的视口，定位可能不准确！" + '\n');
					}
				}
			}
			// Exact matches only; the longer title is tried when the short one is absent.
			DBText textName = objInfo.Find(s => s.TextString.Equals("经济技术指标表"));
			if (textName == null)
			{
				textName = objInfo.Find(s => s.TextString.Equals("建设用地经济技术指标表"));
				if (textName == null)
				{
					Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
					doc.Editor.WriteMessage("没找到【经济技术指标表】构件文字！\n");
					return;
				}
			}

			double left = 0, right = 0;
			double dMin = 0;
			double dmax = 0;
			// Depends on groupedLines from Collect_Grid1Info_building; the building collector must
			// run first within the same collection.
			List<GeolibAdapter.XDBBoundLine> lines = LineGrouping.FindNearestGroup(textName.Position, groupedLines);
			var pair = new Pair<double, double>(dmax, dMin);
			pair = LineGrouping.GetMinMaxFromGroup(lines);
			dmax = pair.First;
			dMin = pair.Second;
			var pair1 = new Pair<double, double>(left, right);
			pair1 = LineGrouping.GetMinMaxXFromGroup(lines);
			left = pair1.First;
			right = pair1.Second;
			var lmax_x = right - left;//横线长度
									  //分离横线和竖线
			List<GeolibAdapter.XDBBoundLine> linesH = new List<GeolibAdapter.XDBBoundLine>();
			List<GeolibAdapter.XDBBoundLine> linesV = new List<GeolibAdapter.XDBBoundLine>();
			foreach (GeolibAdapter.XDBBoundLine line in lines)
			{
				if (MathKit.IsLineHorizal(line))
					linesH.Add(line);
				else
					linesV.Add(line);
			}
			//先找序号列搜集序号内容
			List<DBText> objText = new List<DBText>();
			CommonDeal.CollectTextInRange(left, right, dMin, dmax, objInfo, objText);
			objInfo = objText;
			// Unlike the building table, this header is not removed from objInfo.
			DBText textSequenceNum = GetNearTextByName(textName, objInfo, "序号", false);
			if (textSequenceNum == null) return;
			//工作表序列号列
			List<DBText> objTextnumber = CommonDeal.GetInteractText(textSequenceNum, objInfo, 0, 0);
			if (objTextnumber.Count == 0) return;
			Point3d pt1 = textSequenceNum.Bounds.Value.MinPoint;
			Point3d pt2 = textSequenceNum.Bounds.Value.MaxPoint;
			var height = pt2.Y - pt1.Y;

			dMin = textSequenceNum.Bounds.Value.MinPoint.Y - height * 0.1;
			// Example: a header of height 3 with its bottom at Y 200, and a last sequence text
			// with its bottom at Y 150, give dMin = 199.7 and dmax = 149.4.
			dmax = objTextnumber.Last().Bounds.Value.MinPoint.Y - height * 0.2;

			// The name column header may read "项目" or "名称"; the other headers have no fallback.
			DBText textNameC = CommonDeal.GetNearTextByPoint(textName.Position, objInfo, "项目", -1, false, -1, true);
			if (textNameC == null)
			{
				textNameC = CommonDeal.GetNearTextByPoint(textName.Position, objInfo, "名称", -1, false, -1, true);
				if (textNameC == null)
				{
					return;
				}
			}
			List<DBText> objTextC = new List<DBText>();
			if (!CommonDeal.GetLeftRightRange(linesH, textNameC, ref left, ref right, lmax_x)) return;
			CommonDeal.CollectTextInRange(left, right, dMin, dmax, objInfo, objTextC);

			DBText textNumber = CommonDeal.GetNearTextByPoint(textName.Position, objInfo, "数量", -1, false, -1, true);
			if (textNumber == null)
				return;
			List<DBText> objTextNum = new List<DBText>();
			if (!CommonDeal.GetLeftRightRange(linesH, textNumber, ref left, ref right, lmax_x)) return;
			CommonDeal.CollectTextInRange(left, right, dMin, dmax, objInfo, objTextNum);

			DBText textUnit = CommonDeal.GetNearTextByPoint(textName.Position, objInfo, "单位", -1, false, -1, true);
			if (textUnit == null) return;
			List<DBText> objTextUnit = new List<DBText>();
			if (!CommonDeal.GetLeftRightRange(linesH, textUnit, ref left, ref right, lmax_x)) return;
			CommonDeal.CollectTextInRange(left, right, dMin, dmax, objInfo, objTextUnit);

			DBText textM = CommonDeal.GetNearTextByPoint(textName.Position, objInfo, "备注", -1, false, -1, true);
			if (textM == null) return;
			List<DBText> objTextM = new List<DBText>();
			if (!CommonDeal.GetLeftRightRange(linesH, textM, ref left, ref right, lmax_x)) return;
			CommonDeal.CollectTextInRange(left, right, dMin, dmax, objInfo, objTextM);

			List<double> xs = new List<double>();
			List<double> ys = new List<double>();

			foreach (DBText item in objTextnumber)
			{
				pt1 = item.Bounds.Value.MinPoint;
				pt2 = item.Bounds.Value.MaxPoint;

				var _height = pt2.Y - pt1.Y;
				var minY = pt1.Y - _height * 0.2;
				var maxY = pt2.Y + _height * 0.2;
				// Each sequence text defines a row band of its own height ±20%, adjusted against
				// the vertical set with a limit of five text heights; when the adjustment fails,
				// that row is skipped.
				if (!CommonDeal.GetUpDownRange(linesV, item, ref maxY, ref minY, _height * 5))
					continue;

				//数据开始
				Point3d X = new Point3d();
				// The ref overload also returns the position of the name text, which feeds the
				// location average below.
				string str1 = CommonDeal.Collect_CellInfo(minY, maxY, objTextC, ref X);
				string str2 = CommonDeal.Collect_CellInfo(minY, maxY, objTextUnit);
				// Units containing "2" or "m" become "m2", and "%%%", the AutoCAD code for a
				// literal percent sign, becomes "%"; any other unit text is kept.
				if (str2.Contains("2") || str2.Contains("m"))
				{
					str2 = "m2";
				}

				if (str2.Contains("%%%"))
				{
					str2 = "%";
				}
				string str3 = CommonDeal.Collect_CellInfo(minY, maxY, objTextNum);
				string str4 = GetMergeCellInfo(minY, maxY, objTextM);

				listFactory_JingjiInfo.Add(new CNamesInfo
				{
					index = (listFactory_JingjiInfo.Count + 1).ToString(),
					name1 = str1,
					name2 = str3,
					name3 = str2,
					name4 = str4,
					State = str3 != "" ? "1" : "0"
				});
				//记录经济技术指标序列号的坐标
				xs.Add(item.Position.X);
				xs.Add(X.X);
				ys.Add(item.Position.Y);
				ys.Add(X.Y);
			}
			//得到平均值
			xs.Sort();
			ys.Sort();
			if (xs.Count > 0 && ys.Count > 0)
			{
				// Midpoint of the sorted extremes, not a mean. Example: xs {10, 40, 12, 42} give
				// (10 + 42) / 2 = 26.
				Point3d pt = new Point3d(0.5 * (xs.First() + xs.Last()), 0.5 * (ys.First() + ys.Last()), 0);
				XYZPoint xyz = MathKit.Trans2XYZPoint(CommonDeal.TransToLayout_3d(m_vp, pt));

				// A title outside model space keeps the raw point, while a model-space title is
				// mapped to display coordinates; the viewport-mapped value above is replaced in
				// either branch.
				if (!textName.BlockName.Equals("*Model_Space", StringComparison.OrdinalIgnoreCase))
				{
					xyz = MathKit.Trans2XYZPoint(pt);
				}
				else
				{

					pt = TransModelSpacePoint.tran2dcs(pt);

					xyz = MathKit.Trans2XYZPoint(pt);
				}
				// Every entry already in the list receives the same location.
				foreach (var item in listFactory_JingjiInfo)
				{
					item.ptlocation = xyz;
				}

			}

		}

		/// <summary>
		/// 从指定文字开始逐行向下扫描，搜集与扫描线相交的文字
		/// </summary>
		/// <param name="textNum">起始文字</param>
		/// <param name="listTextPos">一群文字，搜集到的文字会从中移除</param>
		/// <param name="dblLeft">左侧扩展距离</param>
		/// <param name="dblRight">右侧扩展距离</param>
		/// <returns>搜集到的文字</returns>
		public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos, double dblLeft = 0, double dblRight = 0)
		{
			Point3d ptMin = textNum.Bounds.Value.MinPoint;
			Point3d ptMax = textNum.Bounds.Value.MaxPoint;
			double step = (ptMax.Y - ptMin.Y) * 1.2;
			//扫描线：左上到右下
			Point3d ptEnd = new Point3d(ptMax.X + dblRight, ptMin.Y, 0);
			Point3d ptStart = new Point3d(ptMin.X - dblLeft, textNum.Bounds.Value.MaxPoint.Y, 0);
			List<DBText> result = new List<DBText>();
			int emptyRows = 0;
			for (int i = 1; i < 10000; i++)
			{
				ptStart -= Vector3d.YAxis * step;
				ptEnd -= Vector3d.YAxis * step;
				GeolibAdapter.XDBBoundLine scanLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptStart, ptEnd);
				emptyRows++;
				int found = 0;
				foreach (DBText item in listTextPos)
				{
					if (textNum.Handle == item.Handle)
						continue;
					Point3d itemMin = item.Bounds.Value.MinPoint;
					Point3d itemMax = item.Bounds.Value.MaxPoint;
					itemMin = new Point3d(itemMin.X, itemMin.Y, 0);
					itemMax = new Point3d(itemMax.X, itemMax.Y, 0);
					GeolibAdapter.XDBBoundLine diagonal = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(itemMin, itemMax);
					GeolibAdapter.XDBXYZ interPt = new GeolibAdapter.XDBXYZ();
					bool isCross = GeolibAdapter.CGeo.linelineInterPoint(scanLine, diagonal, interPt);
					if (!isCross)
					{
						//再用底边线判断
						Point3d bottomLeft = new Point3d(ptStart.X, ptEnd.Y, 0);
						Point3d bottomRight = new Point3d(ptEnd.X, ptEnd.Y, 0);
						GeolibAdapter.XDBBoundLine bottomLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(bottomLeft, bottomRight);
						isCross = GeolibAdapter.CGeo.linelineInterPoint(bottomLine, diagonal, interPt);
					}
					if (isCross && result.FirstOrDefault(x => x.Handle == item.Handle) == null)
					{
						result.Add(item);
						found++;
						emptyRows = 0;
						// The text is removed from the caller's list, and the foreach is left at
						// once, so the list is not changed while being enumerated and later bands
						// cannot return the same text.
						listTextPos.RemoveAll(s => s.Handle == item.Handle);
						break;
					}
				}
				// emptyRows resets on every hit, so only four empty bands in a row stop the scan.
				if (found == 0 && emptyRows == 4)
					break;
			}
			return result;
		}
		#endregion

		#region 方法-名称

		/// <summary>
		/// 根据指定文字，在一群文字中搜索最近对象
		/// </summary>
		/// <param name="textTile">指定标题文字</param>
		/// <param name="listTextPos">一群文字</param>
		/// <param name="sTextName">目标文字</param>
		/// <param name="blnDelete">是否删除</param>
		/// <returns>目标文字</returns>
		public DBText GetNearTextByName(DBText textTile, List<DBText> listTextPos, string sTextName, bool blnDelete = false)
		{
			//标题
			Point3d pt = textTile.Position;
			Point3d pt1 = textTile.Bounds.Value.MinPoint;
			Point3d pt2 = textTile.Bounds.Value.MaxPoint;
			pt = MathKit.GetMidPoint3d(pt1, pt2);
			//目标文字
			int index = 0;
			double min = 999999999.0;
			for (int i = 0; i < listTextPos.Count; i++)
			{
				string strContent = listTextPos[i].TextString;
				strContent = strContent.Trim();
				strContent = strContent.Replace(" ", "");
				if (!strContent.Contains(sTextName))
					continue;
				if (listTextPos[i].Position.Y > pt1.Y)
					continue;
				////使用距离算法
				double dis = listTextPos[i].Position.DistanceTo(pt);
				// The strict comparison keeps the first candidate met when distances are equal.
				if (dis < min)
				{
					min = dis;
					index = i;
				}
			}

			if (min > 999999.0)
				return null;
			DBText result = listTextPos[index];
			if (blnDelete)
				listTextPos.RemoveAt(index);
			return result;
		}

		/// <summary>
		/// 搜索目标文字与标题文字左下角距离最近，且位于标题左侧，懒得在上面修改了，复制一遍修改方向
		/// </summary>
		/// <param name="textTile"></param>
		/// <param name="listTextPos"></param>
		/// <param name="sTextName"></param>
		/// <param name="blnDelete"></param>
		/// <returns></returns>
		public DBText GetNearTextByName_byXYCompare(DBText textTile, List<DBText> listTextPos, string sTextName, bool blnDelete = false)
		{
			//标题
			Point3d pt = textTile.Position;
			Point3d pt1 = textTile.Bounds.Value.MinPoint;
			Point3d pt2 = textTile.Bounds.Value.MaxPoint;
			pt = MathKit.GetMidPoint3d(pt1, pt2);
			//目标文字
			List<DBText> listObjectText = new List<DBText>(); //存储满足名称要求的文字，按照坐标降序排列。然后按条件赋值
			int index = 0;
			double min = 999999999.0;
			for (int i = 0; i < listTextPos.Count; i++)
			{
				string strContent = listTextPos[i].TextString;
				strContent = strContent.Trim();
				strContent = strContent.Replace(" ", "");
				if (!strContent.Contains(sTextName))
					continue;
				if (listTextPos[i].Position.Y > pt1.Y)
					continue;

				//使用坐标算法
				listObjectText.Add(listTextPos[i]);
				double dis = listTextPos[i].Position.DistanceTo(pt);
				if (dis < min)
				{
					min = dis;
					index = i;
				}
			}

			if (min > 999999.0)
				return null;
			DBText result = listTextPos[index];

			// Negating the comparison sorts by Y descending, so the loop meets higher texts first.
			listObjectText.Sort((a, b) => { return -a.Position.Y.CompareTo(b.Position.Y); });
			foreach (var obj in listObjectText)
			{
				if (obj.Position.X < pt.X)
				{
					result = obj;
					if (blnDelete)
						listTextPos.Remove(obj);
					break;
				}
			}
			return result;
		}
		#endregion


		/// <summary>
		/// Adds one CPointInfo per polyline vertex on the red-line layer, plus one for the midpoint
		/// of every arc segment. Coordinates are written with three decimals in en-US format, so
		/// the decimal separator is always a dot. Num counts across all polylines, starting after
		/// whatever the list already holds. Each entry's location is mapped through m_vp.
		/// </summary>
		private void GetRedLineInfo()
		{
			Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
			List<Polyline> resultLwPolyLine = new List<Polyline>();
			if (!LayoutManager.Current.CurrentLayout.Contains("Model"))
			{
				// From a layout, model-space polylines can only be placed on the sheet through the
				// viewport, so finding any while m_vp is null ends the collection with a message.
				resultLwPolyLine = CommonDeal.GetPlines(false, m_strRedLineLayer, "MODEL", "");
				if (resultLwPolyLine.Count > 0)
				{
					if (m_vp == null)
					{
						doc.Editor.WriteMessage("在布局空间中，无法搜集用地红线，因为没有框选到视口，导致无法计算红线坐标点\n");
						return;
					}
				}
				// Keeps only the polylines that fall in the viewport's window.
				resultLwPolyLine = CommonDeal.GetPolylineByVPortWindow(resultLwPolyLine, m_vp);
			}
			else
			{
				resultLwPolyLine = CommonDeal.GetPlines(true, m_strRedLineLayer, "MODEL", "");
			}

			if (resultLwPolyLine.Count == 0)
			{
				// The layer name fills the {0} placeholder through the format overload of
				// WriteMessage.
				doc.Editor.WriteMessage(@"在【{0}】图层，未搜集到用地红线" + '\n', m_strRedLineLayer);
				return;
			}


			CultureInfo provider = new CultureInfo("en-US");
			foreach (Polyline lwPolyLine in resultLwPolyLine)
			{
				for (int i = 0, count = lwPolyLine.NumberOfVertices; i < count; i++)
				{
					Point2d point2d = lwPolyLine.GetPoint2dAt(i);
					Point2d point2dV = CommonDeal.TransMovePointbyViewPort_2d(m_vp, point2d);
					listFactory_RedLineInfo.Add(new CPointInfo
					{
						Num = (listFactory_RedLineInfo.Count + 1).ToString(),
						XPos = point2d.X.ToString("f3", provider),
						YPos = point2d.Y.ToString("f3", provider),
						location = MathKit.Trans2XYZPoint(point2dV)
					});
					SegmentType segmentType = lwPolyLine.GetSegmentType(i);
					if (segmentType == SegmentType.Arc)
					{
						CircularArc2d circularArc2d = lwPolyLine.GetArcSegment2dAt(i);
						Point2d startPt = lwPolyLine.GetPoint2dAt(i);
						// The modulo wraps the last segment back to vertex 0, so a closing arc
						// takes its midpoint between the last and first vertices. Example: with 4
						// vertices and an arc at segment 3, the midpoint lies between vertices 3
						// and 0.
						Point2d endPt = lwPolyLine.GetPoint2dAt((i + 1) % count);
						Point2d midPt = CommonDeal.CalculatePolylineArcMidpoint(circularArc2d, startPt, endPt);
						point2dV = CommonDeal.TransMovePointbyViewPort_2d(m_vp, midPt);
						listFactory_RedLineInfo.Add(new CPointInfo
						{
							Num = (listFactory_RedLineInfo.Count + 1).ToString(),
							XPos = midPt.X.ToString("f3", provider),
							YPos = midPt.Y.ToString("f3", provider),
							location = MathKit.Trans2XYZPoint(point2dV)
						});
					}
				}
			}
		}

		#region 事件



		/// <summary>
		/// The window is hidden while the user window-selects entities, and all lists are cleared
		/// first. An export failure is only reported, and collection still runs afterwards. The
		/// four statuses start red and turn green for each list that ends non-empty.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			Hide();
			ClearData();
			//先初始化标注
			Color colorStatus = Color.FromRgb(255, 0, 0); //默认未提取
			status1.Text = "未提取";
			status1.Foreground = new SolidColorBrush(colorStatus);
			status2.Text = "未提取";
			status2.Foreground = new SolidColorBrush(colorStatus);
			status3.Text = "未提取";
			status3.Foreground = new SolidColorBrush(colorStatus);
			status4.Text = "未提取";
			status4.Foreground = new SolidColorBrush(colorStatus);
			Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
			Database database = doc.Database;

			// A failed or cancelled selection shows the window again and leaves all lists empty.
			if (!CommonDeal.GetEntityByWindow())
			{
				Show();
				return;
			}

			//导出登图文件
			try
			{
				m_strRedLineLayer = AppConfig.AppConfigLayerTools.GetLayerconfigname(AppConfig.LayerOperation.LayerdType.e_FactoryPline);
				// The layer argument is a comma-separated list; when the check fails, the window
				// is shown again and nothing is exported or collected.
				if (CommonDeal.IsHaveEntityByLayer(m_strRedLineLayer + ",规划审查_建构筑物") == false)
				{
					Show();
					return;
				}
				string exportName = "登图文件.dwg";
				// The export file name is appended directly to the folder path returned for the
				// factory profession type.
				exportName = OutputBdbManager.GetExportFolder(BdbProfessionType.e_Factory_H) + exportName;
				CommonDeal.ExportEntityByLayer(m_strRedLineLayer + ",规划审查_建构筑物,规划审查_建构筑物标注", exportName);
			}
			catch (Exception ex)
			{
				doc.Editor.WriteMessage("\n捕捉到异常：");
				doc.Editor.WriteMessage(ex.Message);
			}

			Show();
			//如果当前环境是布局，要搜集一下视口
			if (!LayoutManager.Current.CurrentLayout.Contains("Model"))
			{
				// Replaces any viewport from an earlier run; in model space m_vp keeps whatever
				// value it already had.
				m_vp = CommonDeal.GetViewPort(database);
			}
			// One transaction wraps all four collectors, so that the ObjectId.GetObject calls made
			// during collection have a top transaction. It is committed whether or not a collector
			// threw.
			using (Transaction acTrans = database.TransactionManager.StartTransaction())
			{
				try
				{
					m_strRedLineLayer = AppConfig.AppConfigLayerTools.GetLayerconfigname(AppConfig.LayerOperation.LayerdType.e_FactoryPline);
					//建构筑物一览表
					Collect_Grid1Info_building();
					//经济技术指标表
					Collect_Grid2Info();
					//用地红线
					GetRedLineInfo();
					//建设规模
					Collect_DesignInfo();
				}
				catch (Exception ex)
				{
					doc.Editor.WriteMessage("\n捕捉到异常：");
					doc.Editor.WriteMessage(ex.Message);
				}
				acTrans.Commit();
			}
			//提取状态更新
			colorStatus = Color.FromRgb(0, 255, 0);
			if (listFactory_BuildingInfo.Count > 0)
			{
				status1.Text = "提取成功";
				status1.Foreground = new SolidColorBrush(colorStatus);
			}
			if (listFactory_JingjiInfo.Count > 0)
			{
				status2.Text = "提取成功";
				status2.Foreground = new SolidColorBrush(colorStatus);
			}
			if (listFactory_RedLineInfo.Count > 0)
			{
				status3.Text = "提取成功";
				status3.Foreground = new SolidColorBrush(colorStatus);
			}
			if (listFactory_DesignInfo.Count > 0)
			{
				status4.Text = "提取成功";
				status4.Foreground = new SolidColorBrush(colorStatus);
			}
		}


		/// <summary>
		/// Export requires a project name, non-empty building, indicator and red-line lists, and a
		/// selected plot style, checked in that order, with a message box for the first one that
		/// fails.
		/// </summary>
		private void Button_output(object sender, RoutedEventArgs e)
		{
			sProjectName = projectName.Text;
			if (sProjectName.Length == 0)
			{
				MessageBox.Show("未输入项目名称，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}

			if (IsHaveNullDatas())
				return;

			// The plot style comes from SelectedItem, so text shown in the box without a selected
			// item counts as no style.
			CommonDeal.m_StyleSheet = this.ComboStyleSheet.SelectedItem != null ? this.ComboStyleSheet.SelectedItem.ToString() : ""; //打印样式
			if (CommonDeal.m_StyleSheet.Length == 0)
			{
				MessageBox.Show("未选择打印样式，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}

			// A fresh TotalData is created for each export before the factory data is initialised
			// into it.
			OutputBdbManager.m_totalData = new TotalData();
			OutputBdbManager.InitDataInfo_Factory();
			TotalData tableDataFactory = OutputBdbManager.m_totalData;
			OutputBdbManager.m_totalData.sProjectName = sProjectName;

			SelfCheck _wCheck4 = SelfCheck.GetInstance(tableDataFactory, true);
			_wCheck4.WindowState = WindowState.Normal;
			// The modal self-check dialog decides through IsExport whether the factory export
			// runs, using the chosen plot style.
			_wCheck4.ShowDialog();
			if (_wCheck4.IsExport)
			{
				OutputBdbManager.exportbdbByType(BdbProfessionType.e_Factory_H, true, "", "", CommonDeal.m_StyleSheet);
			}
		}
		#endregion
	}
}
