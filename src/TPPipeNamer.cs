/*
 * Counts up from 1 to the first P label that no inventoried object carries as its inventoryID;
 * with P1, P2 and P4 taken, it gives 3. Each candidate rescans the document, and every inventoried
 * object is cast to TPPipeObject.
 */
namespace PrisaBex
{
    /// <summary>
    /// Hands out pipe inventory IDs P1, P2, ..., reusing the lowest number no pipe holds.
    /// </summary>
    public class TPPipeNamer
    {
        PrisaBexDocument doc;

        public TPPipeNamer(PrisaBexDocument ownerDoc)
        {
            doc = ownerDoc;
        }

        public string labelForNumber(int number)
        {
            return "P" + number.ToString();
        }

        public int lowestNumberAvailable
        {
            get
            {
                int number = 1;
                while (inUse(labelForNumber(number)))
                    number++;
                return number;
            }
        }

        bool inUse(string label)
        {
            foreach (TPBaseObject obj in doc.findInventoriedObjects())
                if (((TPPipeObject)obj).inventoryID == label)
                    return true;
            return false;
        }
    }
}
