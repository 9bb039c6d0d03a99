/*
 * Wraps an integer status code in a comparable, XML-serializable reference type, with named
 * constants 0 through 10 and display names for them. Implicit conversions to and from int let
 * callers mix the two freely. Equality and hashing go by the stored integer, so separate instances
 * with the same code compare equal.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace EldeTec {
   
   public class Status : IComparable {
      /// <summary>
      /// Each constant is created through the implicit conversion from int defined below.
      /// </summary>
      public static readonly Status None      = 0;
      public static readonly Status NextAction = 1;
      public static readonly Status Active    = 2;
      public static readonly Status Planning  = 3;
      public static readonly Status Delegated = 4;
      public static readonly Status Waiting   = 5;
      public static readonly Status Hold      = 6;
      public static readonly Status Postponed = 7;
      public static readonly Status Someday   = 8;
      public static readonly Status Canceled  = 9;
      public static readonly Status Reference = 10;
      
      /// <summary>
      /// Indexed by status code, so the order must match the constants above; for example,
      /// Delegated (4) maps to "Delegated".
      /// </summary>
      private static string[] statusList = {"None", "Next Action", "Active", "Planning", "Delegated", "Waiting",
                                 		"Hold", "Postponed", "Someday", "Canceled", "Reference"};
      private int status;
      
      [XmlElement]
      public int Value {
         get { return this.status; }
         set { this.status = value; }
      }
      
      public Status(int status) { this.status = status; }
      public Status() { this.status = 0; }
      
      public override string ToString() {
         // Codes outside 0 to 10, such as -1 or 11, would index past the array, so they display as
         // "Unknown".
         if((this.status < 0) || (this.status > 10)) return "Unknown";
         return Status.statusList[this.status];
      }
      
      public static implicit operator int(Status value) {
         // A null Status converts to 0, the same code as None.
         if(value == null) return 0;
         return value.status;
      }
      
      public static implicit operator Status(int value) { return new Status(value); }
      
      public int CompareTo(object x) {
         if(x is Status) {
            Status y = x as Status;
            return this.status.CompareTo(y.status);
         }
         
         // A non-Status argument is unboxed as int, so a null or any other boxed type throws here.
         return this.status.CompareTo((int) x);
      }
      
      
      public static bool operator == (Status x, Status y) {
         // Casting to object tests for null without recursing into this operator.
         if((object)x == null) {
            if((object)y == null) return true;
            else return false;
         }
         if((object)y == null) return false;
         
         return (x.status == y.status);
      }
      
      public static bool operator != (Status x, Status y) {
         if((object)x == null) {
            if((object)y == null) return false;
            else return true;
         }
         if((object)y == null) return true;
         
         return !(x.status == y.status);
      }
      
      public override bool Equals(object x) {
         if(x is Status) {
            Status y = x as Status;
            return this.status == y.status;
         }
         else if(x is int)
            return this.status == (int) x;
            
         return false;
      }
      
      public override int GetHashCode() {
         // Hashing only the code keeps statuses that compare equal in the same hash bucket.
         return this.status.GetHashCode();
      }
   }
}
