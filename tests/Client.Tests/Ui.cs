using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using elritor;
using Xunit;

namespace Client.Tests
{
	/// <summary>
	/// What the tests share: signing in and out as the user does, finding menu items and
	/// controls, reaching a form's private parts and waiting for the worker threads
	/// </summary>
	static class Ui
	{
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

		/// <summary>The idle handler that the program's Main attaches (windows enabled again after a dialog hides itself)</summary>
		static Ui()
		{
			MethodInfo enable = typeof(SymphonyMain).GetMethod("EnableFormsAfterModal", BindingFlags.NonPublic | BindingFlags.Static);
			Application.Idle += (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), enable);
		}

		/// <summary>Signs in through SymphonyMain.SignIn, as the sign-in panel does, and opens a tab if given</summary>
		public static MainForm SignIn(string user = "ann", string password = "secret", int tab = -1)
		{
			MainForm form = SymphonyMain.MainForm;
			// the program's message loop has run its idle handler since any earlier dialog
			Idle();
			form.Show();
			SymphonyMain.SignIn(user, password);
			Assert.True(form.mainTabControl.Visible);
			if (tab >= 0)
				form.mainTabControl.SelectedIndex = tab;
			return form;
		}

		/// <summary>Waits for the transfers (a sign-out would ask about them), then signs out by the menu</summary>
		public static void SignOut()
		{
			MainForm form = SymphonyMain.MainForm;
			Wait(() => form.UploadsList.CountActiveAndWaiting() == 0 && form.DownloadsList.CountActiveAndWaiting() == 0);
			FindMenu(form.Menu, "Sign out").PerformClick();
		}

		/// <summary>The menu item of this text (without its '&amp;') at any depth; further texts go down from it</summary>
		public static MenuItem FindMenu(Menu menu, params string[] path)
		{
			foreach (MenuItem item in menu.MenuItems)
			{
				if (item.Text.Replace("&", "") == path[0])
					return path.Length == 1 ? item : FindMenu(item, path.Skip(1).ToArray());
				MenuItem found = FindMenu(item, path);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// Opens a control's context menu at a point of it, as a right-click there does (its Popup
		/// sees the control as SourceControl, and the control is not focused), then closes it unchosen
		/// </summary>
		public static void OpenContextMenu(Control control, System.Drawing.Point at)
		{
			// Mono's menu runs a loop of its own that runs no timer: a call posted from another thread closes it.
			new Thread(() => { Thread.Sleep(100); control.BeginInvoke((MethodInvoker)(() => Call(control.ContextMenu, "Hide"))); }).Start();
			control.ContextMenu.Show(control, at);
		}

		/// <summary>The first control of type T under parent (at any depth) that match accepts</summary>
		public static T Find<T>(Control parent, Func<T, bool> match = null) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				T found = c as T;
				if (found == null || (match != null && !match(found)))
					found = Find(c, match);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>The control of type T and this name under parent</summary>
		public static T Find<T>(Control parent, string name) where T : Control
		{
			return Find<T>(parent, c => c.Name == name);
		}

		/// <summary>A private field of o (or of a class it derives from)</summary>
		public static T Field<T>(object o, string name)
		{
			Type t = o.GetType();
			while (t.GetField(name, Any) == null)
				t = t.BaseType;
			return (T)t.GetField(name, Any).GetValue(o);
		}

		/// <summary>Runs a non-public method of o: an event raised as the control does (OnXxx) or a handler</summary>
		public static void Call(object o, string method, params object[] args)
		{
			o.GetType().GetMethods(Any).Single(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(o, args);
		}

		/// <summary>Types a name into the label edit that New Folder began in a list and presses Enter</summary>
		public static void EditLabel(ListView list, string text)
		{
			// Mono's edit box lies inside the list's item control.
			object items = Field<object>(list, "item_control");
			TextBox edit = Field<TextBox>(items, "edit_text_box");
			edit.Text = text;
			Call(edit, "OnKeyDown", new KeyEventArgs(Keys.Return));
		}

		/// <summary>
		/// Answers the next modal window as the user would once it shows: answer types into it and
		/// presses its button (a message box is given the result it returns)
		/// </summary>
		public static void Answer(Action<Form> answer)
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				Form modal = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible);
				if (modal == null)
					return;
				timer.Dispose();
				answer(modal);
			};
			timer.Start();
		}

		/// <summary>
		/// Runs act in a message loop of its own, on a thread that made none of the program's
		/// windows, so that an exit (which ends the loop of its thread and closes that thread's
		/// windows) leaves the tests' window; true when the loop has ended
		/// </summary>
		public static bool InOwnLoop(Action act)
		{
			Thread loop = new Thread(() =>
			{
				Form own = new Form();
				own.Closing += (s, e) => e.Cancel = true;
				own.Shown += (s, e) => act();
				Application.Run(own);
			});
			loop.IsBackground = true;
			loop.Start();
			return loop.Join(30000);
		}

		/// <summary>
		/// Runs the idle handler that Main attaches: it enables the windows that a dialog which
		/// hides itself leaves disabled
		/// </summary>
		public static void Idle()
		{
			typeof(SymphonyMain).GetMethod("EnableFormsAfterModal", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { null, EventArgs.Empty });
		}

		/// <summary>Lets the window and the worker threads run until done holds (at most 30 seconds)</summary>
		public static void Wait(Func<bool> done)
		{
			for (int i = 0; i < 1500 && !done(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Assert.True(done());
		}
	}
}
