/*
 * Pairs two integers, a type and an index, into one mutable object; the parameterless constructor
 * leaves both at 0, and either can be changed later through its property.
 */
using System;

namespace Master_Builder
{
    public class ObjectID
    {
        private int type;
        public int Type
        {
            get
            {
                return type;
            }

            set
            {
                type = value;
            }
        }
      

        private int index;
        public int Index
        {
            get
            {
                return index;
            }

            set
            {
                index = value;
            }
        }

        public ObjectID()
        {

        }

        public ObjectID(int t, int ind)
        {
            type = t;
            index = ind;
        }
    }
}
