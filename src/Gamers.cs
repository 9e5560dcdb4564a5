/*
 * Serializable holder for a list of purchase strings; the list stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace BRIRIVO
{
    [Serializable]
    public class Gamers
    {
        private List<string> _Purchases;
        public List<string> Purchases
        {
            get { return _Purchases; }
            set { _Purchases = value; }
        }
    }
}
