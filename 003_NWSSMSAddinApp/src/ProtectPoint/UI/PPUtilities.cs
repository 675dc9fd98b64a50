using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.Model;

namespace NWSSMSAddinApp.ProtectPoint.UI
{
    internal static class PPUtilities
    {
        /// <summary>
        /// Fills the combo with the clients and selects the local host when it is one of them, else the first.
        /// </summary>
        public static void PopulateClientComboBox(List<NWClientResource> clients, string localHostName, ComboBox comboBox)
        {
            comboBox.Items.Clear();
            comboBox.Items.AddRange(clients.ToArray());
            NWClientResource local = clients.FirstOrDefault(c => String.Equals(c.Name, localHostName, StringComparison.OrdinalIgnoreCase));
            if (local != null)
                comboBox.SelectedItem = local;
            else if (comboBox.Items.Count > 0)
                comboBox.SelectedIndex = 0;
        }
    }
}
