/*
 * Phone brand and model record with English and Chinese names for both.
 */
namespace GALVAFEN.Model
{
    public class TelphoneBrandType
    {
        public int Id { get; set; }
        public int BrandId { get; set; }
        public string BrandNameEnus { get; set; }
        public string BrandNameZhcn { get; set; }
        public string TypeNameEnus { get; set; }
        public string TypeNameZhcn { get; set; }

        public override string ToString()
        {
            // Joins four names with six-underscore separators, e.g. "A______B______C______D"; null
            // parts become empty text.
            return this.BrandNameEnus + "______" + this.BrandNameZhcn + "______" + this.TypeNameEnus + "______" + this.TypeNameZhcn;
        }
    }
}
