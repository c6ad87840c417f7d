using System;
using System.Windows.Forms;
using CalviRa;

namespace CalviRaEditor
{
    /// <summary>
    /// Shows the .lang file named on the command line in a property grid and saves it back.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            LanguageInfo li = CalviRa.CalviRa.LoadFromFile(args[0]);
            Form form = new Form();
            form.Text = "CalviRaEditor - " + args[0];
            PropertyGrid grid = new PropertyGrid();
            grid.Dock = DockStyle.Fill;
            grid.SelectedObject = li;
            Button save = new Button();
            save.Text = "Save";
            save.Dock = DockStyle.Bottom;
            save.Click += delegate { CalviRa.CalviRa.WriteToFile(li); };
            form.Controls.Add(grid);
            form.Controls.Add(save);
            Application.Run(form);
        }
    }
}
