using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Linq;

namespace LanvaTo.Controls.NineListView
{
    /// <summary>
    /// The top level of the menu read from the menu file (Modules.xml). Each level is laid out in
    /// the nine grid: the top level with the home sizes, the levels below with the item sizes.
    /// </summary>
    public class CDViewCollection : ObservableCollection<CDViewInfo>
    {
        private int columns;
        private int nineType;
        private string iconDir;
        private double itemW, itemH, iconH;

        /// <summary>
        /// A path with no file (the designer's empty path) leaves the menu empty. The last argument
        /// is not used; callers pass an empty string.
        /// </summary>
        public CDViewCollection(string path, int pageSize, double itemWidth, double itemHeight, double iconHeight, int type,
            double homeItemWidth, double homeItemHeight, double homeIconHeight, string reserved)
        {
            if (!File.Exists(path))
            {
                return;
            }
            // A nine-tile page is 3 by 3.
            columns = Math.Max(1, (int)Math.Sqrt(pageSize));
            nineType = type;
            itemW = itemWidth;
            itemH = itemHeight;
            iconH = iconHeight;
            iconDir = Path.GetDirectoryName(Path.GetFullPath(path));
            ReadLevel(XDocument.Load(path).Root, null, this, homeItemWidth > 0 ? homeItemWidth : itemWidth,
                homeItemHeight > 0 ? homeItemHeight : itemHeight, homeIconHeight > 0 ? homeIconHeight : iconHeight);
        }

        private void ReadLevel(XElement element, CDViewInfo parent, Collection<CDViewInfo> list, double width, double height, double iconHeight)
        {
            CDViewInfo previous = null;
            foreach (XElement e in element.Elements("Module"))
            {
                // A tile that names an edition is left out of the other edition's menu.
                int? edition = (int?)e.Attribute("Edition");
                if (edition.HasValue && edition.Value != Classes.CommonData.AppMode)
                {
                    continue;
                }
                CDViewInfo info = new CDViewInfo();
                info.Parent = parent;
                info.Previous = previous;
                info.Index = list.Count;
                info.Type = (int?)e.Attribute("Type") ?? 0;
                info.GroupType = (int?)e.Attribute("GroupType") ?? 0;
                info.IsSelect = (bool?)e.Attribute("IsSelect") ?? false;
                info.Enable = (bool?)e.Attribute("Enable") ?? true;
                info.Execute = (string)e.Attribute("Execute") ?? "";
                info.StateExecute = (string)e.Attribute("StateExecute") ?? "";
                info.Caption = GetText((string)e.Attribute("Caption"));
                info.WarningMsg = GetText((string)e.Attribute("WarningMsg"));
                string icon = (string)e.Attribute("Icon");
                if (!string.IsNullOrEmpty(icon))
                {
                    info.Icon = Path.Combine(iconDir, icon);
                }
                info.Width = width;
                info.Height = height;
                info.IconHeight = iconHeight;
                list.Add(info);
                previous = info;
                ReadLevel(e, info, info.Children, itemW, itemH, iconH);
            }
            PlaceLevel(list, width, height);
        }

        /// <summary>
        /// Fills the rows of the level; the row that is not full goes last (NINE_SPLIT_BOTTOM_SINGLE)
        /// or first (NINE_SPLIT_TOP_SINGLE), centred. Each slot keeps a 10-unit gap, as
        /// CDynamicView sizes the grid.
        /// </summary>
        private void PlaceLevel(Collection<CDViewInfo> list, double width, double height)
        {
            bool top = (nineType == (int)NineType.NINE_SPLIT_TOP_SINGLE);
            int single = list.Count % columns;
            int start = top ? 0 : list.Count - single;
            for (int i = 0; i < list.Count; ++i)
            {
                int row;
                double col;
                if (i >= start && i < start + single)
                {
                    row = top ? 0 : list.Count / columns;
                    col = i - start + (columns - single) / 2.0;
                }
                else
                {
                    // Under a short first row the full rows start one row down.
                    int k = (top && single > 0) ? i - single + columns : i;
                    row = k / columns;
                    col = k % columns;
                }
                list[i].Left = col * (width + 10) + 5;
                list[i].Top = row * (height + 10) + 5;
            }
        }

        /// <summary>
        /// The file names texts by resource key; a key with no text is shown as it is.
        /// </summary>
        private static string GetText(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return "";
            }
            return Properties.Resources.ResourceManager.GetString(key, Properties.Resources.Culture) ?? key;
        }
    }
}
