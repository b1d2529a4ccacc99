/*
 * Plain data holders with no logic: OrderTicket carries header values for one ticket, and its
 * Items list holds one OrderItems entry per line.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace WebPrinter
{
    public class OrderTicket
    {
        public DateTime Date { get; set; }

        public string ONo { get; set; }

        public string Category { get; set; }

        public DateTime HandOverDate { get; set; }

        public string Head { get; set; }

        public string Type { get; set; }

        public string Name { get; set; }

        public string TableNo { get; set; }

        public string Teller { get; set; }

        public string TicketType { get; set; }

        public string ExInvNo { get; set; }

        public bool RePrint { get; set; }

        /// <summary>
        /// There is no initializer, so Items stays null until a caller assigns a list.
        /// </summary>
        public List<OrderItems> Items { get; set; }
    }

    public class OrderItems
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public double Qty { get; set; }

        public string Status { get; set; }
    }

}
