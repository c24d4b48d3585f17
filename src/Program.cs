/*
 * Runs Form_ثبت_گروه_کالا as the application's only window until it closes.
 */
namespace Daroo
{
    using System;
    using System.Windows.Forms;

    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new Daroo.m_sabt.Form_ثبت_گروه_کالا());
        }
    }
}
