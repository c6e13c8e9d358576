/*
 * Builds a Windows Forms main menu whose first top-level entry is a fixed File menu and whose
 * remaining entries are rebuilt from a menu list fetched through the current user session. Logout
 * and change server ask for confirmation, raise ClearView so the host can empty its display, call
 * the session, and then rebuild the menu through TryInitialize. An OperationAbortedException from
 * the session ends the handler without rebuilding. Clicking a fetched item raises MenuItemClicked
 * with the URI stored in the item's Tag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PRITANEX.Shared.Items;

namespace ZenvoVo
{
    public class ItemMainMenu : MainMenu
	{
		/// <summary>
		/// Raised with the URI stored on a fetched menu item that was clicked; nothing is sent if
		/// no handler is attached.
		/// </summary>
		public event MenuItemClickedEventHandler MenuItemClicked;
		/// <summary>
		/// Raised before logoff or server change so the host can drop what it shows before the
		/// session changes.
		/// </summary>
		public event EventHandler ClearView;
		
		public ItemMainMenu()
			: base()
		{
			// The File menu is added first and stays at index 0, which TryInitialize relies on
			// when it removes only the entries after it.
			this.MenuItems.Add(new MenuItem(
				LocalizedStrings.MenuFile,
				new MenuItem[] { 
					new MenuItem(LocalizedStrings.MenuLogout, new EventHandler(OnLogout)),
					new MenuItem(LocalizedStrings.MenuChangeServer, new EventHandler(OnChangeServer)),
					new MenuItem("-"),
					new MenuItem(LocalizedStrings.MenuExit, new EventHandler(OnExit))
				}
			));
		}

		private void OnLogout(object sender, EventArgs args)
		{
			if (MessageBox.Show(LocalizedStrings.MessageConfirmLogout, LocalizedStrings.CaptionLogout, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
			{
				try
				{
					RaiseClearViewEvent();
					UserSession.Current.Logoff();
				}
				catch (OperationAbortedException)
				{
					return;
				}
				// Reached only when the session call was not aborted; the result of TryInitialize
				// is ignored here.
				TryInitialize();
			}
		}
		private void OnChangeServer(object sender, EventArgs args)
		{
			if (MessageBox.Show(LocalizedStrings.MessageConfirmChangeServer, LocalizedStrings.CaptionChangeServer, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
			{
				try
				{
					RaiseClearViewEvent();
					UserSession.Current.ChangeServer();
				}
				catch (OperationAbortedException)
				{
					return;
				}
				TryInitialize();
			}
		}
		private void OnExit(object sender, EventArgs args)
		{
			if (MessageBox.Show(LocalizedStrings.MessageConfirmExit, LocalizedStrings.CaptionExit, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
			{
				Application.Exit();
			}
		}

		/// <summary>
		/// Returns false, leaving the current entries untouched, when the fetch is aborted or
		/// yields null; on success the previous fetched entries are replaced.
		/// </summary>
		public bool TryInitialize()
		{
			List<MenuEntry> menu = null;
			
			try
			{
				menu = UserSession.Current.Invoke<List<MenuEntry>, IMenu>(LocalizedStrings.LabelConnecting, "LanvoTo.zalnebex.se/Menu", null, TimeSpan.FromMinutes(2),
					menuItf => { return menuItf.GetMenu(); });
			}
			catch (OperationAbortedException)
			{
				return false;
			}

			if (menu != null)
			{
				EventHandler eh = new EventHandler(OnMenuItemClick);
				// Clears every top-level entry except File, so repeated calls do not duplicate
				// menus.
				while (MenuItems.Count > 1)
				{
					MenuItems.RemoveAt(1);
				}

				foreach (MenuEntry me in menu)
				{
					Menu.MenuItemCollection mics = this.MenuItems;
					// Each slash-separated part is one menu level, and an existing item with the
					// same text is reused. For example, entries "Reports/Sales" (URI A) then
					// "Reports/Stock" (URI B) create "Reports" and "Sales" tagged A, then reuse
					// "Reports" and add "Stock" tagged B.
					foreach (string namePart in me.Name.Split('/'))
					{
						MenuItem mi = null;
						foreach (MenuItem tmi in mics)
						{
							if (tmi.Text == namePart)
							{
								mi = tmi;
								break;
							}
						}
						if (mi == null)
						{
							mi = new MenuItem(namePart);
							// Intermediate items also get the Tag and click handler, taken from
							// the first entry that created them.
							mi.Tag = me.Uri;
							mi.Click += eh;
							mics.Add(mi);
						}
						mics = mi.MenuItems;
					}
				}
				return true;
			}

			return false;
		}

		private void OnMenuItemClick(object sender, EventArgs e)
		{
			if (MenuItemClicked != null)
			{
				MenuItemClicked(this, new MenuItemClickedEventArgs((string)((MenuItem)sender).Tag));
			}
		}
		private void RaiseClearViewEvent()
		{
			if (ClearView != null)
			{
				ClearView(this, EventArgs.Empty);
			}
		}
	}

	public class MenuItemClickedEventArgs : EventArgs
	{
		private string uri;

		public MenuItemClickedEventArgs(string uri) :
			base()
		{
			this.uri = uri;
		}

		public string Uri
		{
			get 
			{ 
				return this.uri; 
			}
		}
	}
}
