/*
 * Recursive tree node with an id and name; Children stays null until assigned.
 */
using System.Collections.ObjectModel;

namespace GALVAFEN.Model
{
    public class TreeData
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public ObservableCollection<TreeData> Children { get; set; }
    }
}
