using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Reflection;

namespace elritor
{
	class SF_utils
	{					
		public static AccessPermissions String2AccessPermissions(string p)
		{
			if(p == "ReadWrite")
				return AccessPermissions.ReadWrite;
			else if(p == "ReadOnly")
				return AccessPermissions.ReadOnly;
			else
				return AccessPermissions.NoPermission;
		}
		
        // generate a random sequence of numbers smaller than N
        // to be used for item permutation
        public static int[] RandomNumberSort(int N)
        {
            Random rand = new Random();

            int[] sequence = new int[N];
            for (int i = 0; i < N; i++)
                sequence[i] = i;

            // Fisher–Yates shuffle: each pass swaps a random index among the first N-i slots into
            // slot N-i-1, which is then fixed.
            for (int i = 0; i < N; i++)
            {
                int ind = rand.Next(N - i);
                string s = string.Format("#{0}: r={1}", i, ind);
                SymphonyMain.DebugWindow.AddDebug(s);
                int temp = sequence[N - i - 1];
                sequence[N - i - 1] = sequence[ind];
                sequence[ind] = temp;
            }

            return sequence;
        }
		
        // return the permutation of objects according to the given index sequence
        // return null on error
        public static Object[] Permute(Object[] objects, int[] indices)
        {
            if (objects == null || indices == null || objects.Length != indices.Length)
                return null;

            int n = objects.Length;
            Object[] np_objects = new Object[n];
            for (int i = 0; i < n; i++)
            {
                int ind = indices[i];
                if (ind < 0 || ind >= n)
                    return null;
                np_objects[i] = objects[ind];
            }

            return np_objects;
        }
		
		// return the ints as a string
        public static string Ints2String(int[] arr)
        {
            StringBuilder s = new StringBuilder();
            foreach (int i in arr)
                s.AppendFormat("{0}, ", i);
            return s.ToString();
        }

        public static string Objects2String(Object[] arr)
        {
            StringBuilder s = new StringBuilder();
            foreach (Object o in arr)
                s.AppendFormat("{0}, ", o);
            return s.ToString();

        }

        // remove multiple '/' in a path
		// using the customized split, to be used only within Symphony
        public static string[] SplitString(string s, char[] delims)
        {
            string[] arr;
            ArrayList al = new ArrayList();
            int beg = 0;
            while (beg < s.Length)
            {
                int end = s.IndexOfAny(delims, beg);
                if (end < 0)
                    end = s.Length;
                if (beg == end)
                {	// process the empty pieces between delimiters
                    ++beg;
                    continue;
                }

                // part is a noneempty string piece
                string part = s.Substring(beg, end - beg);
                // Contains makes each call linear in the list, so many distinct parts cost
                // quadratic time.
                if (!al.Contains(part))
                    al.Add(part);

                beg = end + 1;
            }

            arr = new string[al.Count];
            for (int i = 0; i < al.Count; i++)
                arr[i] = (string)al[i];
            return arr;
        }

		// used for normal run
		public static void RunProgram(string location)
		{
			try
			{
				System.Diagnostics.Process process = new System.Diagnostics.Process();
				process.StartInfo.FileName = location;
				process.StartInfo.Verb = "open";
				process.Start();
			}
			catch (Exception e)
			{
				MessageBox.Show(String.Format("Cannot run {0}:\n{1}", location, e.Message), "Run error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		public static Rectangle GetRectangle(int x1, int y1, int x2, int y2)
		{
			int x = Math.Min(x1, x2);
			int r = Math.Max(x1, x2);
			int y = Math.Min(y1, y2);
			int b = Math.Max(y1, y2);

			int width = r - x;
			int height = b - y;


			return new Rectangle(x, y, width, height);
		}

        // generate a random string from the given charlist
		public static string GenerateString(char[] chars, int len)
		{
            if (len <= 0 || chars == null || chars.Length == 0)
                return null;

			StringBuilder str = new StringBuilder();
            Random rand = new Random();

			for(int i=0; i< len; i++)
			{	// append a random character
                str.Append(chars[rand.Next(chars.Length)]);
			}

			return str.ToString();
		}

		// check if the distance between two points is unusual large
		public static bool OutOfRect(int x1, int y1, int x2, int y2, Size size)
		{
			int dx = Math.Abs(x2 - x1);
			int dy = Math.Abs(y2 - y1);
			
			return dx > size.Width || dy > size.Height;
		}

		/// <summary>
		/// True when the caller is on control's own thread (or control is null); from another
		/// thread act is posted to it instead, not sent, so that a worker holding a lock the window
		/// thread waits for goes on, and false is returned
		/// </summary>
		public static bool OnOwnThread(Control control, MethodInvoker act)
		{
			if (control == null || !control.InvokeRequired)
				return true;
			try { control.BeginInvoke(act); } catch (InvalidOperationException) {}
			return false;
		}

		/// <summary>
		/// Ends a drag begun in a list's own mouse handling: Mono's drag loop keeps the button's
		/// release from the list, which then still holds the row pressed on after the drop has
		/// rebuilt its rows, and a later click goes to that row. The list forgets it here, as the
		/// release would have made it; where the list has no such state nothing is done.
		/// </summary>
		public static void EndListDrag(ListView list)
		{
			BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
			FieldInfo rows = typeof(ListView).GetField("item_control", hidden);
			object control = rows == null ? null : rows.GetValue(list);
			MethodInfo reset = control == null ? null : control.GetType().GetMethod("ResetMouseState", hidden);
			if (reset != null)
				reset.Invoke(control, null);
		}
		
		/// <summary>
		/// Writes a list row's columns from the second one on; null is written as ""
		/// </summary>
		public static void SetSubItems(ListViewItem item, params string[] values)
		{
			for (int i = 0; i < values.Length; i++)
			{
				string val = values[i] == null ? "" : values[i];
				if (item.SubItems.Count <= i + 1)
				{
					item.SubItems.Add(val);
				}
				else
				{
					item.SubItems[i + 1].Text = val;
				}
			}
		}

		// get the index of the selected item in the list view
		public static int ListViewSelectedIndex(ListView list)
		{
			if(list.SelectedIndices.Count > 0)
				return list.SelectedIndices[0];

			return -1;
		}

		// read all the contents from the stream
		public static string ReadToEnd(Stream str)
		{
			StreamReader reader = new StreamReader(str);
			string cont = reader.ReadToEnd();
			reader.Close();

			return cont;
		}

		// get the first selected item in the item list
		public static ListViewItem ListViewSelectedItem(ListView list)
		{
			if(list.SelectedItems.Count > 0)
				return list.SelectedItems[0];

			return null;
		}

		public static string GetOperationSystemInformation()
		{
			OperatingSystem os = Environment.OSVersion;

			string name = "Unknown";

			PlatformID id = os.Platform;
			switch(id)
			{
				case PlatformID.Win32Windows:
					switch(os.Version.Minor)
					{
                        case 0:
                            name = "Windows 95";
                            break;

                        case 10:
                            name = "Windows 98";
                            break;

                        case 90:
                            name = "Windows ME";
                            break;
					}
					break;
                case PlatformID.Win32NT:
                    switch (os.Version.Major)
                    {
                        case 3:
                            name = "Windws NT 3.51";
                            break;

                        case 4:
                            name = "Windows NT 4";
                            break;
                        
                        case 5:
                            if (os.Version.Minor == 0)
                                name = "Windows 2000";
                            else if (os.Version.Minor == 1)
                                name = "Windows XP";
                            else if (os.Version.Minor == 2)
                                name = "Windows Server 003";
                            break;

                        case 6:
                            name = "Longhorn";
                            break;
                    }
					break;
			}

			return name + ", " + os.Version.ToString();
		}

		public static byte[] ConvertStringToByteArray(string str)
		{
			return new UnicodeEncoding().GetBytes(str);
		}

		// turn from a hex string to decimal number
		public static uint HexToLong(string hexSize)
		{
			try
			{
				if(hexSize == null || hexSize.Equals(String.Empty))
				{
					return 0;
				}

				// note convert to ulong
				return Convert.ToUInt32(hexSize, 16);
			}
			catch
			{
				return 0;
			}
		}

		// turn a size string into bytes
		// it will be something like "20.5 KB" or "17.9 MB"
		public static long StringToSize(string sizeStr)
		{
            if (sizeStr == null || sizeStr == "")
                return -1;

			const long kilobyte = 1024L;
			const long megabyte = kilobyte * kilobyte;
			const long gigabyte = megabyte * kilobyte;

			// double is a safe type for the size
			// need to be cast back to long
			double actualSize = 0;

			// Strings under 3 chars can hold no two-letter unit, so they are read as a plain byte
			// count; anything unparsable gives 0, not -1.
			if(sizeStr.Length < 3)
			{	// only bytes
				long Bytes;
				try
				{
					Bytes = Convert.ToInt64(sizeStr);
				}
				catch
				{
					Bytes = 0;
				}
                return Bytes;
			}

			// a valid number with a size unit
			string valPart = sizeStr.Substring(0, sizeStr.Length - 2);
			string unitPart = sizeStr.Substring(sizeStr.Length - 2);

			// Not guarded: a malformed number throws, unlike the short-string path.
			double theVal = Convert.ToDouble(valPart);

			switch(unitPart)
			{
				case "KB":
					// Half a unit is added back to undo rounding in the displayed value; e.g. "2
					// KB" becomes 2048+512 = 2560.
					actualSize = kilobyte * theVal + 0.5 * kilobyte;
					break;

				case "MB":
					// MB and GB add a fixed 50 KB instead of half a unit, matching the 0.1 MB
					// rounding step of the display.
					actualSize = megabyte * theVal + 50 * kilobyte;
					break;

				case "GB":
					actualSize = gigabyte * theVal + 50 * kilobyte;
					break;

                default:
                    return -1;
			}

			return (long) actualSize;
		}

		public static string GetTimeRepresentation(int seconds)
		{
			string timeString = "";
			int hours = -1, minutes = -1;
			
			// Exactly 3600 or 60 is not over the limit, so 3600 s shows as "60 minute(s)" and 60 s
			// as "60 seconds".
			if(seconds > 3600)
			{	// more than 1 hour
				hours = seconds / 3600;
				timeString += String.Format("{0} hour(s)", hours);
				seconds %= 3600;
			}

			if(seconds > 60)
			{	// more than 1 minute
				minutes = seconds / 60;

				// add ',' if previous parts are not empty
				if(hours > 0) 
					timeString += ", ";

				timeString += String.Format("{0} minute(s)", minutes);

				// if we already have hours. 
				// don't show seconds
				if(hours > 0 || minutes > 1) 
					return timeString;												

				seconds %= 60;				
			}
			
			if(minutes > 0 || hours > 0)
				timeString += ", ";

			if(seconds > 10)
			{	// round to the nearest 5 seconds
				// Values over 10 snap to the nearest multiple of 5; e.g. 13 gives (15/5)*5 = 15
				// and 12 gives 10.
				seconds = ((seconds + 2) / 5) * 5;
			}

			timeString += String.Format("{0} seconds", seconds);

			return timeString;
		}

		// select all the items
        public static void SelectAll(ListView list)
        {
            if (!list.MultiSelect)
                return;

            list.BeginUpdate();
            try
            {
                foreach (ListViewItem item in list.Items)
                    item.Selected = true;
            }
            catch
            {
            }
            finally
            {
                list.EndUpdate();
            }
        }
				
        // retrieve the inner text of the son node of root
        public static string getSonInnerText(XmlNode root, string sonName)
        {
            try
            {
                XmlNode son = getSon(root, sonName);
                if (son == null)
                    return null;
                return son.InnerText;
            }
            catch (Exception)
            {
                return null;
            }
        }

        // retrieve the inner text of the son node of root, end pass on the <br> into \r\n
        public static string getSonInnerTextHandleBR(XmlNode root, string sonName)
        {
            try
            {
                XmlNode son = getSon(root, sonName);
                if (son == null)
                    return null;

                StringBuilder result = new StringBuilder();
                foreach (XmlNode cur in son.ChildNodes)
                {
                    // Only text nodes and BR elements of any case are kept; other child elements
                    // and their text are skipped.
                    if (cur.Name == "#text")
                        result.Append(cur.Value);
                    else if (cur.Name.ToUpper() == "BR")
                        result.Append("\r\n");
                }

                return result.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        // get the specified son node
        public static XmlNode getSon(XmlNode root, string sonName)
        {
            if (root == null)
                return null;

            XmlNode theSon;
            for (theSon = root.FirstChild; theSon != null; 
                theSon = theSon.NextSibling)
            {
                if (theSon.Name.Equals(sonName))
                    return theSon;
            }

            return null;
        }

        // get the following first sibling node with sibName
        public static XmlNode getSibling(XmlNode first, string sibName)
        {
            if (first == null)
                return null;

            XmlNode theSib;
            for (theSib = first.NextSibling; theSib != null;
                theSib = theSib.NextSibling)
            {
                if (theSib.Name.Equals(sibName))
                    return theSib;
            }

            return null;

        }

        // assume a xxx.yyy.zzz format
        public static int CompareVersions(string myVersion, string newVersion)
        {					
            // Identical strings return 0 before any parsing, so equal non-numeric versions do not
            // throw.
            if(myVersion.Equals(newVersion))
            {
                return 0;
            }

            string[] myComponents = myVersion.Split('.');
            string[] newComponents = newVersion.Split('.');
					
            int count = Math.Min(myComponents.Length, newComponents.Length);
            for(int i=0; i < count; i++)
            {
                // A non-numeric component throws FormatException to the caller.
                int c1 = Convert.ToInt32(myComponents[i]);
                int c2 = Convert.ToInt32(newComponents[i]);
                if(c1 > c2)
                    return 1;
                if(c1 < c2)
                    return -1;
            }

            // When the shared parts match, the longer version counts as newer; e.g. "1.2" against
            // "1.2.0" gives -1.
            return myComponents.Length - newComponents.Length;
        }
				
        // convert a UNIX timestamp into a string (GMT timezone)
        public static string TimeStamp2String(uint secs)
        {
            // DateTimeKind is Unspecified, so the short date and time strings show the UTC value
            // unchanged, hence the GMT tag.
            DateTime t = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            t = t.AddSeconds(secs);
            string res = t.ToShortDateString() + " " + t.ToShortTimeString() + "(GMT)";
            return res;
        }


        // convert a hex string into a timestamp string
        public static string TimeStamp2String(string hexTimeStamp)
        {
            if (hexTimeStamp == null || hexTimeStamp.Equals(String.Empty))
            {
                return "";
            }

            uint secs = SF_utils.HexToLong(hexTimeStamp);

            return TimeStamp2String(secs);
        }
				
		// turn the size string into a long number
		// assume a fromat of "2.0 KB" or "7 MB"
		public static long LocalSizeStringToBytes(string sizeStr)
		{						
			if(sizeStr == null || sizeStr == "")
            {
                return -1;
            }

			const long kilobyte = 1024L;
			const long megabyte = kilobyte * kilobyte;
			const long gigabyte = megabyte * kilobyte;

			// double is a safe type for the size
			// need to be cast back to long 
			double actualSize = 0;

			// find the position of the space
			int spacePos = sizeStr.IndexOf(' ');

			string sizePart = sizeStr.Substring(0, spacePos);
			string unitPart = sizeStr.Substring(spacePos + 1);

			double theVal = Convert.ToDouble(sizePart);

			switch(unitPart)
			{
				case "Bytes":
					actualSize = theVal;
					break;
                case "KB":
                    actualSize = kilobyte * theVal;
                    break;

                case "MB":
                    actualSize = megabyte * theVal;
                    break;

                case "GB":
                    actualSize = gigabyte * theVal;
                    break;
					
				default:
					return -1;
			}

			return (long) actualSize;
		}

		// receive a size integer,
		// turn it into a string
		public static string FileSizeToString(long fileSize)
		{					
			string representation = null;

			// update literal file size
			const long kilobyte = 1024L;
			const long megabyte = kilobyte * kilobyte;

			// Sizes from 1000 to 1023 bytes fall through and print as "1 KB" rather than
			// four-digit bytes.
			if(fileSize < 1000)					// < 1 KB
			{				
				representation = String.Format("{0} Bytes", fileSize);				
				return representation;
			}

			if(fileSize < 10 * kilobyte)	// < 10KB
			{
				// Counts in tenths of a KB (102 bytes each) with about half a tenth added; e.g.
				// 1536 gives 1586/102 = 15, shown as 1.5 KB.
				fileSize = (fileSize + 50) / (kilobyte / 10);		// round
				if(fileSize % 10 == 0)
				{	// after round, the first digit can still be 0
					representation = String.Format("{0} KB", fileSize / 10);
				}
				else
				{
					representation = String.Format("{0} KB", fileSize / 10.0);
				}
				return representation;
			}

			// The 512-byte offset keeps this branch from rounding up to "1000 KB"; such values go
			// on to the MB branch.
			if(fileSize + 512 < 1000 * kilobyte)		// < 1000 KB
			{	// round to KB
				fileSize = (fileSize + 512) / kilobyte;
				representation = String.Format("{0} KB", fileSize);
				return representation;
			}

			if(fileSize < 10 * megabyte)					// < 10 MB
			{
				// Tenths of a MB with about half a tenth (51 KB) added; e.g. 1,572,864 bytes gives
				// 16 tenths, shown as 1.6 MB.
				fileSize = (fileSize + 51 * kilobyte) / (megabyte / 10);   // round				
				
				if(fileSize % 10 == 0)
				{	// after round, the first digit can still be 0
					representation = String.Format("{0} MB", fileSize / 10);;
				}
				else
				{
					representation = String.Format("{0} MB", fileSize / 10.0);
				}
				
				return representation;
			}

			// round to MB
			fileSize = (fileSize + megabyte / 2) / megabyte;			 
			representation = String.Format("{0} MB", fileSize);

			return representation;
		}

		// draw the quota usage bar on the status
		public static void DrawQuotaPanel(Object sender, StatusBarDrawItemEventArgs sbdevent)
        {
			try 
			{
				QuotaInfo quota = SymphonyMain.Quota;
				
				int percentUsed = quota.PercentageUsed;
				StatusBar sb = (StatusBar) sender;
				string statusText = String.Format("Free space: {0} out of {1}", 
					quota.FreeQuota, quota.TotalQuota);

				StringFormat fmt = new StringFormat();
				fmt.Alignment = StringAlignment.Center;
				fmt.LineAlignment = StringAlignment.Center;

				sbdevent.DrawBackground();

				Rectangle sbRect = new Rectangle(sbdevent.Bounds.X, sbdevent.Bounds.Y, 
					sbdevent.Bounds.Width - 1, sbdevent.Bounds.Height - 1);
				sbdevent.Graphics.DrawRectangle(System.Drawing.Pens.Black, sbRect);

				// One pixel is kept for the border and the fill is proportional to percentUsed;
				// e.g. width 200 and 40% gives 199*0.4 = 79.
				int width1 = (int)((sbRect.Width - 1) * (double)percentUsed / 100.0);
                Rectangle rectUsed = new Rectangle(sbRect.X + 1, sbRect.Y + 1, width1, sbRect.Height - 1);
                sbdevent.Graphics.FillRectangle(System.Drawing.Brushes.LightSteelBlue, rectUsed);

				sbdevent.Graphics.DrawString(statusText,
					sb.Font, System.Drawing.Brushes.Black, 
					sbRect, fmt);
			} 
			catch(Exception e) 
			{
                SymphonyMain.DebugWindow.AddDebug("draw quota exception", e);
			}
		}
	}

	class LocalListViewItemComparer: IComparer
	{
		private int col;

		private SortOrder ord;

		public LocalListViewItemComparer(){
			col = 0;
		}
		public LocalListViewItemComparer(int column, SortOrder order){
			col = column;
			ord = order;
		}
		public int Compare(object x, object y)
		{			
			LocalItem xx = (LocalItem)x;
			LocalItem yy = (LocalItem)y;

			// ascending or descending
			// by default,it's ascending
			int inter = 1;
			if (ord == SortOrder.Descending)
				inter = -1;

			// directory always come before files
			if(xx._itemType == LocalItemType.LocalFileType && yy._itemType != LocalItemType.LocalFileType)
				return inter;
			else if(xx._itemType != LocalItemType.LocalFileType && yy._itemType == LocalItemType.LocalFileType)
				return -1*inter;

			if(col == 0)
			{	// file/folder name
				return inter*(string.Compare(xx.SubItems[col].Text, yy.SubItems[col].Text));				
			}
			else if(col == 1)
			{	// size
				long xsize = SF_utils.LocalSizeStringToBytes(xx.SubItems[col].Text);
				long ysize = SF_utils.LocalSizeStringToBytes(yy.SubItems[col].Text);

				// Equal or unparsable (-1) sizes fall through to 0, so their relative order is not
				// defined by this comparer.
				if(xsize > ysize) return inter;
				else if(ysize > xsize) return -1*inter;
			}
			else if(col == 2)
			{	// modify time

				bool xIsParent = false;
				bool yIsParent = false;

				if(xx._itemType == LocalItemType.LocalParentFolderType)
					xIsParent = true;
				if(yy._itemType == LocalItemType.LocalParentFolderType)
					yIsParent = true;

				if(xIsParent)
				{
					if(yIsParent)
						return 0;
				}
				// The parent folder entry comes first in ascending order, ahead of every dated
				// item.
				if(xIsParent)
					return -inter;

				if(yIsParent)
					return inter;

				DateTime xx_time;
				DateTime yy_time;
				
				// Non-file items are expected to carry _dirInfo and files _fileInfo; an item with
				// neither throws here.
				if(xx._dirInfo != null)
					xx_time = xx._dirInfo.LastWriteTime;
				else
					xx_time = xx._fileInfo.LastWriteTime;

				if(yy._dirInfo != null)
					yy_time = yy._dirInfo.LastWriteTime;
				else
					yy_time = yy._fileInfo.LastWriteTime;
										
				if(xx_time > yy_time) return inter;
				if(xx_time < yy_time) return -inter;
			}
					
			return 0;
		}
	}
}
