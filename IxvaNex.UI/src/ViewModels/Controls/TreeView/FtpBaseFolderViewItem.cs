/*
 * FTP folder node whose root path is "/". Expansion and both Update methods hand back the current
 * Childrens as they stand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxvaNex.UI.Interfaces;

namespace IxvaNex.UI.ViewModels.Controls.TreeView
{
    public class FtpBaseFolderViewItem : Models.TreeView.BaseFolderViewItem
    {
        public static string RootFolderFullName
        {
            get { return "/"; }
        }

        public IEnumerable<ITreeViewItem> Update()
        {
            return Childrens;
        }

        public async Task<IEnumerable<ITreeViewItem>> UpdateAsync()
        {
            // Completes synchronously, since the body awaits nothing.
            return Childrens;
        }

        private void Update(IEnumerable<String> directories)
        {
            Childrens.Clear();
        }

        protected internal override void UpdateIsExpanded(bool isExpanded)
        {
            try
            {
                if (isExpanded)
                {
                    // On expand with only null entries or none at all, Update runs, which returns
                    // Childrens without changing it.
                    if (Childrens.All(x => x == null))
                    {
                        Update();
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions during expansion are written to the console and not rethrown.
                Console.WriteLine(e);
            }
        }
    }
}
