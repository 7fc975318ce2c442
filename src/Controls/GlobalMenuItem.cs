/*
 * Menu item whose header is set from a resource ID through ResourceMgr.GetString; the HeaderFromID
 * getter yields the resolved text, not the ID.
 */
using System;
using System.Windows.Controls;
using ResourceClassLibrary;

namespace CMDB.Controls
{
    public class GlobalMenuItem : MenuItem
    {
        public GlobalMenuItem()
        {
        }

        public string HeaderFromID
        {
            set { Header = ResourceMgr.GetString(value); }
            get { return Header as String; }
        }


    }
}
