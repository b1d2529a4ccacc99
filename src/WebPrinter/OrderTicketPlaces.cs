/*
 * Holds a place, a name, a printer and a list of order tickets as plain get/set properties, with
 * no checks or defaults.
 */
using System.Collections.Generic;

namespace WebPrinter
{
    public class OrderTicketPlaces
    {
        private string _Place;
        public string Place { 
            get { return  _Place; } 
            set { _Place = value; } 
        }

        private string _Name;
        public string Name { 
            get { return  _Name; } 
            set { _Name = value; } 
        }

        private string _Printer;
        public string Printer { 
            get { return  _Printer; } 
            set { _Printer = value; } 
        }

        /// <summary>
        /// Tickets is null until it is set, and the setter stores the caller's list reference, so
        /// later edits to that list show here.
        /// </summary>
        private List<OrderTicket> _Tickets;
        public List<OrderTicket> Tickets { 
            get { return  _Tickets; } 
            set { _Tickets = value; } 
        }
    }
}
