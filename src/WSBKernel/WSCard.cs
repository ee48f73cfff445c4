/*
 * A card holds its database id, side type, categories and a field map keyed by field id. Fields
 * can be read by id, by an int index, or by sequence number for the DDB category. Cards compare by
 * the system-wide sort field.
 */
using System.Collections.Generic;
using System.Globalization;

using WSBSystem;

namespace WSBKernel
{
    public enum CARD_SIDE_TYPE
    {
        CST_Single,
        CST_Double
    }

    public class WSCard
    {
        public ulong CardID;
        public CARD_SIDE_TYPE CardSideType;
        public List<CateItem> Category = new List<CateItem>();
        public Dictionary<WCFieldID, WSField> Fields = new Dictionary<WCFieldID, WSField>();

        public WSField this[int id]
        {
            get { return GetField((WCFieldID)id); }
        }

        // the DDB fields by their sequence number
        public Dictionary<int, WSField> Name
        {
            get
            {
                // Example: a field with id 0x30002 lands under key 2; a new dictionary is built on
                // each read.
                Dictionary<int, WSField> ddbFields = new Dictionary<int, WSField>();
                foreach (KeyValuePair<WCFieldID, WSField> aField in Fields)
                {
                    if (WSField.GetCateID(aField.Key) == WCFieldCateID.WCFCID_DDB)
                        ddbFields[WSField.GetFieldSeq(aField.Key)] = aField.Value;
                }
                return ddbFields;
            }
        }

        public WSField GetField(WCFieldID id)
        {
            // Both id fields are made from CardID rather than stored in Fields; a missing field
            // gives null.
            if (id == WCFieldID.WCFID_ID || id == WCFieldID.WCFID_ID_UINT64)
                return new WSField(CardID.ToString());
            WSField field = null;
            Fields.TryGetValue(id, out field);
            return field;
        }

        public int CompareTo(WSCard card)
        {
            WCFieldID sortField = WSSystem.GetSystem().SortField;
            WSField opField = GetField(sortField);
            WSField cpField = card.GetField(sortField);
            string op = opField != null ? opField.ToString() : "";
            string cp = cpField != null ? cpField.ToString() : "";
            decimal dOp, dCp;
            // Numbers compare by value when both sides parse: "10" against "9" gives 1, where a
            // string comparison would put "10" first. A value such as a name does not parse, so it
            // compares as text, and a missing field counts as empty.
            if (decimal.TryParse(op, NumberStyles.Number, CultureInfo.InvariantCulture, out dOp) &&
                decimal.TryParse(cp, NumberStyles.Number, CultureInfo.InvariantCulture, out dCp))
                return dOp.CompareTo(dCp);
            return op.CompareTo(cp);
        }
    }
}
