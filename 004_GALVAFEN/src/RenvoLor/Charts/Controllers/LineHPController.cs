/*
 * Chart controller for line data that holds an AdapterDataTable in DT; assigning DT raises a "DT"
 * property-change notification so bound views pick up the new table.
 */
using RenvoLor.Charts.Business;
using RenvoLor.Charts.Models;
using RenvoLor.Charts.ViewModels;
using Steema.TeeChart.WPF.Styles;
using System.Windows;

namespace RenvoLor.Charts.Controllers
{
    public class LineHPController : ChartControllerBase
    {

        public AdapterDataTable DT
        {
            get { return m_DT; }
            set { m_DT = value;
                OnPropertyChanged("DT");
            }
        }
        /// <summary>
        /// Starts as an empty table, so DT is non-null until a caller assigns null.
        /// </summary>
        private AdapterDataTable m_DT = new AdapterDataTable();
        public LineHPController(LineDataViewModel dvm) : base(dvm)
        {

        }
    }
}
