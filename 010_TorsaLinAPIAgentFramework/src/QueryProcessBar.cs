/*
 * Carries query progress to the callbacks passed into Provider's query methods. Count and
 * CurrentIndex hold a total and a position, Summary holds text, and only this assembly can set
 * ActionID.
 */
namespace TorsaLin.API.Agent.Framework
{
    public class QueryProcessBar
    {

        private string actionID;
        public string ActionID { get { return this.actionID; } internal set { this.actionID = value; } }

        private int count;
        public int Count { get { return this.count; } set { this.count = value; } }


        private int currentIndex;
        public int CurrentIndex { get { return this.currentIndex; } set { this.currentIndex = value; } }



        private string summary;
        public string Summary { get { return this.summary; } set { this.summary = value; } }

    }
}
