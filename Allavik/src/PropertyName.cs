using System;
using System.Linq.Expressions;

namespace Allavik
{
    /// <summary>
    /// 식에서 속성 이름을 얻는 기능을 제공합니다.
    /// </summary>
    public static class PropertyName
    {
        /// <summary>
        /// 식이 가리키는 멤버의 이름을 가져옵니다. 식은 실행하지 않습니다.
        /// </summary>
        /// <param name="expression">멤버를 가리키는 식을 나타냅니다.</param>
        /// <returns>멤버의 이름입니다.</returns>
        public static string Of<T>(Expression<Func<T>> expression)
        {
            if (expression == null)
                throw Error.ArgumentNull("expression");

            var body = expression.Body;

            // 형식 변환은 벗겨냄
            var unary = body as UnaryExpression;
            if (unary != null && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
                body = unary.Operand;

            var member = body as MemberExpression;
            if (member == null)
                throw Error.ArgumentInvalidType("expression", body.GetType());

            return member.Member.Name;
        }
    }
}
