/*
 * Holds one policy record in which each public lowercase property passes straight through to a
 * private capitalized field, with no validation or conversion. Every value is a string except
 * term, which is an int. Dates, amounts and the premium therefore stay as unparsed text, and
 * callers must convert them.
 */
namespace Policies_UpdationModule
{
    public static class JsonClass
    {
        /// <summary>
        /// Nested inside the static JsonClass and referenced as JsonClass.RootObject; the implied
        /// public parameterless constructor lets a serializer or object initializer create it empty
        /// and fill it property by property.
        /// </summary>
        public class RootObject
        {
            private string Policy;

            public string policy
            {
                get { return Policy; }
                set { Policy = value; }
            }

            private string Name;

            public string name
            {
                get { return Name; }
                set { Name = value; }
            }

            private string Age;

            public string age
            {
                get { return Age; }
                set { Age = value; }
            }

            private string DOC;

            public string doc
            {
                get { return DOC; }
                set { DOC = value; }
            }

            private string SumAssured;

            /// <summary>
            /// Exposed as sumass although the backing field is SumAssured, so any code or data that
            /// addresses it by name must use sumass.
            /// </summary>
            public string sumass
            {
                get { return SumAssured; }
                set { SumAssured = value; }
            }

            private string Plan;

            public string plan
            {
                get { return Plan; }
                set { Plan = value; }
            }

            private string PlanNo;

            public string planno
            {
                get { return PlanNo; }
                set { PlanNo = value; }
            }

            private int Term;

            /// <summary>
            /// The only numeric property, so it reads 0 until set, while every string property
            /// reads null.
            /// </summary>
            public int term
            {
                get { return Term; }
                set { Term = value; }
            }

            private string PPT;

            public string ppt
            {
                get { return PPT; }
                set { PPT = value; }
            }

            private string Premium;

            public string premium
            {
                get { return Premium; }
                set { Premium = value; }
            }

            private string Mode;

            public string mode
            {
                get { return Mode; }
                set { Mode = value; }
            }

            private string FUP;

            /// <summary>
            /// fup and lastpaid are stored as text exactly as supplied, and nothing checks how they
            /// relate to each other.
            /// </summary>
            public string fup
            {
                get { return FUP; }
                set { FUP = value; }
            }

            private string LastPaid;

            public string lastpaid
            {
                get { return LastPaid; }
                set { LastPaid = value; }
            }

            private string Status;

            public string status
            {
                get { return Status; }
                set { Status = value; }
            }

            private string Branch;

            public string branch
            {
                get { return Branch; }
                set { Branch = value; }
            }
        }


    }
}
