namespace com.google.zxing.common
{
   /// <summary>
   /// <p>Comparison operators, for arbitrary numbers of operands.</p>
   /// </summary>
   public interface Comparator
   {
      /// <summary>
      /// Returns negative, zero or positive when o1 is below, equal to or above o2.
      /// </summary>
      int compare(System.Object o1, System.Object o2);
   }
}
