/*
 * Design-time editor for CommandCollection that creates only Command items and applies the edit by
 * difference. Commands missing from the edited array are removed and new ones are appended, so
 * kept commands stay where they were and raise no remove or add notification.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using Microsoft.VisualBasic.CompilerServices;

namespace QuabeTro.Windows.Forms.CommandManagement.Design
{
	public class CommandCollectionEditor : CollectionEditor
	{
		public CommandCollectionEditor() 
		  : base(typeof(CommandCollection))
		{
		}

		protected override Type CreateCollectionItemType()
		{
			return typeof(Command);
		}

		protected override Type [] CreateNewItemTypes()
		{
			Type [] result = new Type[1];
			result[0] = typeof(Command);
			return result;
		}

		protected override object SetItems(object editValue, object[] value)
		{
			CommandCollection col = (CommandCollection) editValue;
			ArrayList toRemove;
			ArrayList toAdd = new ArrayList(value);
			toRemove = new ArrayList();
			foreach(Command cmd in col)
			{
				if (!toAdd.Contains(cmd))
				{
					toRemove.Add(cmd);
				}
			}
			// Removals use a separate list because removing from col while enumerating it would
			// fail.
			foreach(Command o in toRemove)
			{
				col.Remove(o);
			}
			foreach(Command o in toAdd)
			{
				if (!col.Contains(o))
				{
					col.Add(o);
				}
			}
			return editValue;
		}
	}
}
