// Stand-in of the SimpleJSON vendor file (its JSONBinaryTag.cs is in src): JSON.Parse and JSONNode,
// handing on to Newtonsoft.Json.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JToken nodo;

        internal JSONNode(JToken nodo)
        {
            this.nodo = nodo;
        }

        public JSONNode this[int index]
        {
            get { return new JSONNode(nodo[index]); }
        }

        public JSONNode this[string key]
        {
            get { return new JSONNode(nodo[key]); }
        }

        public int Count
        {
            get { return nodo.Count(); }
        }

        public static implicit operator string(JSONNode d)
        {
            return d.nodo?.ToString();
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return new JSONNode(JToken.Parse(aJSON));
        }
    }
}
