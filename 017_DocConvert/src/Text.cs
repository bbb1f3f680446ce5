/*
 * Pairs an original string org with its replacement txn, both initially empty.
 */
namespace DocConvert
{
    public class Text {
        public string org;
        
        public string txn;
        
        public Text() {
            this.org = "";
            this.txn = "";
        }
    }
}
