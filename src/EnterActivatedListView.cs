using System;
using System.Windows.Forms;

namespace elritor
{
	// This class activates the ListView ItemActivate event when the user presses enter.
	// This emulates the behavior of double click.
	public class EnterActivatedListView : ListView
	{
		protected override bool ProcessDialogKey(Keys keyData)
		{
			int key = (int)keyData;
			// Enter is 13 in the low byte; masking also catches Enter with modifier keys. The key
			// is consumed even with nothing selected.
			if((key & 0xff) == (int)Keys.Enter)
			{
				if(SelectedItems.Count > 0)
					this.OnItemActivate(new EventArgs());
				return true;
			}
			
			return base.ProcessDialogKey(keyData);
		}
	}
}
