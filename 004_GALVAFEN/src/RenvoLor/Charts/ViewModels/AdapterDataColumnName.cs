/*
 * Column header that holds only a name; rows key their cells by it.
 */
namespace RenvoLor.Charts.ViewModels
{
    public class AdapterDataColumnName
    {
        public string Name { get; set; }
    }
}
