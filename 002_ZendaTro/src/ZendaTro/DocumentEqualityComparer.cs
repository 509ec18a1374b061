/*
 * Two documents count as equal when their ids match, or their Types when the id is null. Equality
 * compares those hash codes.
 */
using System;
using System.Collections.Generic;

namespace ZendaTro
{
    public class DocumentEqualityComparer : IEqualityComparer<Document>
    {
        public int GetHashCode(Document obj)
        {
            if (obj._id != null)
            {
                return obj._id.GetHashCode();
            }
            else
            {
                return obj.Type.GetHashCode();
            }
        }

        public bool Equals(Document a, Document b)
        {
            return GetHashCode(a) == GetHashCode(b);
        }
    }
}
