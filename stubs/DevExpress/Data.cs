// Compile-only stand-in for DevExpress 20.2 (see DevExpress.Xpf.Core.v20.2.csproj): the filter
// criteria of DevExpress.Data that the client builds. No behaviour.
namespace DevExpress.Data.Filtering
{
    public abstract class CriteriaOperator
    {
        public static CriteriaOperator operator &(CriteriaOperator left, CriteriaOperator right) { return new GroupOperator(); }
    }

    public class GroupOperator : CriteriaOperator { }

    public enum BinaryOperatorType { Equal, NotEqual, Greater, Less, LessOrEqual, GreaterOrEqual }

    public class BinaryOperator : CriteriaOperator
    {
        public BinaryOperator(string propertyName, object value, BinaryOperatorType type) { }
    }
}
