// Replacement for NativeUI, not NativeUI itself: a small working menu written from the mod's own calls.
// ProcessMenus works the visible menus with the game's controls and draws each one as a line of the
// GTA stand-in's log.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GTA;

namespace NativeUI
{
    public delegate void ItemSelectEvent(UIMenu sender, UIMenuItem selectedItem, int index);

    public delegate void MenuCloseEvent(UIMenu sender);

    public delegate void ItemListEvent(UIMenuListItem sender, int newIndex);

    public class MenuPool
    {
        private readonly List<UIMenu> menus = new List<UIMenu>();

        public void Add(UIMenu menu) => menus.Add(menu);

        public void ProcessMenus()
        {
            foreach (UIMenu menu in menus.ToArray())
                if (menu.Visible) menu.Process();
        }
    }

    public class UIMenu
    {
        private readonly string subtitle;
        private int index;

        /// <summary>
        /// The title and offset are dropped and only the subtitle is kept for the log line, while
        /// NativeUI draws the title in the menu's banner.
        /// </summary>
        public UIMenu(string title, string subtitle, Point offset)
        {
            this.subtitle = subtitle;
        }

        public bool MouseEdgeEnabled { get; set; }
        public bool Visible { get; set; }
        public List<UIMenuItem> MenuItems { get; } = new List<UIMenuItem>();

        public event ItemSelectEvent OnItemSelect;
        public event MenuCloseEvent OnMenuClose;

        /// <summary>
        /// The body is empty, so the rectangle changes nothing; NativeUI draws it as the menu's
        /// banner.
        /// </summary>
        public void SetBannerType(UIResRectangle banner)
        {
        }

        public void AddItem(UIMenuItem item) => MenuItems.Add(item);

        public void RefreshIndex() => index = 0;

        internal void Process()
        {
            int count = MenuItems.Count;
            UIMenuListItem list = MenuItems[index] as UIMenuListItem;
            if (Game.IsControlJustPressed(0, Control.FrontendUp)) index = (index + count - 1) % count;
            else if (Game.IsControlJustPressed(0, Control.FrontendDown)) index = (index + 1) % count;
            else if (list != null && Game.IsControlJustPressed(0, Control.FrontendLeft)) list.Step(-1);
            else if (list != null && Game.IsControlJustPressed(0, Control.FrontendRight)) list.Step(1);
            else if (Game.IsControlJustPressed(0, Control.FrontendAccept)) OnItemSelect?.Invoke(this, MenuItems[index], index);
            else if (Game.IsControlJustPressed(0, Control.FrontendCancel))
            {
                Visible = false;
                OnMenuClose?.Invoke(this);
            }
            if (Visible)
                ScriptRunner.Write("menu " + subtitle + ": " + string.Join(" | ", MenuItems.Select((item, i) => (i == index ? "> " : "") + item.Shown)));
        }
    }

    public class UIMenuItem
    {
        /// <summary>
        /// The description is discarded; NativeUI keeps it in Description and shows it below the
        /// menu while the item is highlighted.
        /// </summary>
        public UIMenuItem(string text, string description)
        {
            Text = text;
        }

        public string Text { get; }

        internal virtual string Shown => Text;
    }

    public class UIMenuListItem : UIMenuItem
    {
        private readonly List<dynamic> items;

        public UIMenuListItem(string text, List<dynamic> items, int index, string description)
            : base(text, description)
        {
            this.items = items;
            Index = index;
        }

        public int Index { get; private set; }

        public event ItemListEvent OnListChanged;

        internal override string Shown => Text + " < " + (object)items[Index] + " >";

        internal void Step(int by)
        {
            Index = (Index + by + items.Count) % items.Count;
            OnListChanged?.Invoke(this, Index);
        }
    }

    public class UIResRectangle
    {
        public UIResRectangle(Point position, Size size, Color color)
        {
        }
    }
}
