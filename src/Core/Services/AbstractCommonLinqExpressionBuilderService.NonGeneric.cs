using BuildingBlocks.CommonLinq.Abstractions;
using BuildingBlocks.CommonLinq.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace BuildingBlocks.CommonLinq.Core.Services
{
    /// <summary>
    /// Provides abstract base functionality for building Common Linq expression trees,
    /// handling argument conversions, and constructing function calls.
    /// </summary>
    public abstract class AbstractCommonLinqExpressionBuilderService
    {
        /// <summary>
        /// A static set containing permissible widening numeric conversions.
        /// </summary>
        protected static readonly HashSet<(TypeCode From, TypeCode To)> NumericWideningConversions = new()
        {
            (TypeCode.SByte,  TypeCode.Int16), (TypeCode.SByte,  TypeCode.Int32),
            (TypeCode.SByte,  TypeCode.Int64), (TypeCode.SByte,  TypeCode.Single),
            (TypeCode.SByte,  TypeCode.Double), (TypeCode.SByte,  TypeCode.Decimal),

            (TypeCode.Byte,   TypeCode.Int16), (TypeCode.Byte,   TypeCode.UInt16),
            (TypeCode.Byte,   TypeCode.Int32), (TypeCode.Byte,   TypeCode.UInt32),
            (TypeCode.Byte,   TypeCode.Int64), (TypeCode.Byte,   TypeCode.UInt64),
            (TypeCode.Byte,   TypeCode.Single),(TypeCode.Byte,   TypeCode.Double),
            (TypeCode.Byte,   TypeCode.Decimal),

            (TypeCode.Int16,  TypeCode.Int32), (TypeCode.Int16,  TypeCode.Int64),
            (TypeCode.Int16,  TypeCode.Single), (TypeCode.Int16,  TypeCode.Double),
            (TypeCode.Int16,  TypeCode.Decimal),

            (TypeCode.UInt16, TypeCode.Int32), (TypeCode.UInt16, TypeCode.UInt32),
            (TypeCode.UInt16, TypeCode.Int64), (TypeCode.UInt16, TypeCode.UInt64),
            (TypeCode.UInt16, TypeCode.Single),(TypeCode.UInt16, TypeCode.Double),
            (TypeCode.UInt16, TypeCode.Decimal),

            (TypeCode.Int32,  TypeCode.Int64), (TypeCode.Int32,  TypeCode.Single),
            (TypeCode.Int32,  TypeCode.Double), (TypeCode.Int32,  TypeCode.Decimal),

            (TypeCode.UInt32, TypeCode.Int64), (TypeCode.UInt32, TypeCode.UInt64),
            (TypeCode.UInt32, TypeCode.Single),(TypeCode.UInt32, TypeCode.Double),
            (TypeCode.UInt32, TypeCode.Decimal),

            (TypeCode.Int64,  TypeCode.Single), (TypeCode.Int64,  TypeCode.Double),
            (TypeCode.Int64,  TypeCode.Decimal),

            (TypeCode.UInt64, TypeCode.Single), (TypeCode.UInt64, TypeCode.Double),
            (TypeCode.UInt64, TypeCode.Decimal),

            (TypeCode.Char,   TypeCode.UInt16), (TypeCode.Char,   TypeCode.Int32),
            (TypeCode.Char,   TypeCode.UInt32), (TypeCode.Char,   TypeCode.Int64),
            (TypeCode.Char,   TypeCode.UInt64), (TypeCode.Char,   TypeCode.Single),
            (TypeCode.Char,   TypeCode.Double), (TypeCode.Char,   TypeCode.Decimal),

            (TypeCode.Single, TypeCode.Double),
        };

        /// <summary>
        /// Each Supported*RuleOps class maps raw rule text to a canonical tag, or to null when the
        /// text is not recognised. Callers can try each map in turn.
        /// </summary>
        internal static class SupportedArithmeticRuleOps
        {
            public const string Multiply = "*";
            public const string Divide = "/";
            public const string Add = "+";
            public const string Subtract = "-";
            public const string Power = "^";

            /// <summary>
            ///  The list of supported numeric data types.
            /// </summary>
            public static List<Type> NumberTypes = new(20)
            {
                typeof(byte), typeof(byte?),
                typeof(sbyte), typeof(sbyte?),
                typeof(short), typeof(short?),
                typeof(ushort), typeof(ushort?),
                typeof(int), typeof(int?),
                typeof(uint), typeof(uint?),
                typeof(long), typeof(long?),
                typeof(ulong), typeof(ulong?),
                typeof(float), typeof(float?),
                typeof(double), typeof(double?),
                typeof(decimal), typeof(decimal?)
            };

            /// <summary>
            /// Maps an arithmetic operation string representation into its canonical internal tag.
            /// </summary>
            /// <param name="op">The string representation of the operator.</param>
            /// <returns>A canonical mathematical operation identifier, or <c>null</c> if unmapped.</returns>
            public static string? OP_MAP(string op)
            {
                // The arithmetic symbols have no letters, so ToUpper does not change them. Only
                // the five exact symbols map, and any other text returns null.
                return op.ToUpper() switch
                {
                    Multiply => "*",
                    Divide => "/",
                    Add => "+",
                    Subtract => "-",
                    Power => "^",
                    _ => null,
                };
            }
        }

        internal static class SupportedLogicalRuleOps
        {
            public const string AND = "AND";
            public const string OR = "OR";
            public const string NOT = "NOT";
            public const string NAND = "NAND";
            public const string NOR = "NOR";
            public const string XOR = "XOR";
            public const string XNOR = "XNOR";

            /// <summary>
            /// Maps a logical gate operation string representation into its canonical internal tag.
            /// </summary>
            /// <param name="op">The string representation of the logical operator.</param>
            /// <returns>A canonical logical operation identifier, or <c>null</c> if unmapped.</returns>
            public static string? OP_MAP(string op)
            {
                // Symbolic forms are folded into the word tags, so "&&" and "and" both give AND.
                // Only the words AND, OR and NOT have symbolic aliases.
                return op.ToUpper() switch
                {
                    "&&" or AND => AND,
                    "||" or OR => OR,
                    "!" or NOT => NOT,
                    NAND => NAND,
                    NOR => NOR,
                    XOR => XOR,
                    XNOR => XNOR,
                    _ => null,
                };
            }
        }

        internal static class SupportedCoalesceRuleOps
        {
            public const string Coalesce = "??";
            /// <summary>
            /// Maps a null-coalesce operation string representation into its canonical internal tag.
            /// </summary>
            /// <param name="op">The string representation of the null-coalesce operator.</param>
            /// <returns>A canonical null-coalesce operation identifier, or <c>null</c> if unmapped.</returns>
            public static string? OP_MAP(string op)
            {
                // Only the exact text "??" maps. Surrounding spaces are not stripped here, unlike
                // in the comparison maps.
                return op.ToUpper() == Coalesce ? Coalesce : null;
            }
        }

        internal static class SupportedLogicalComparisonRuleOps
        {
            public const string EQ = "EQ";
            public const string NE = "NE";
            public const string GTE = "GTE";
            public const string LTE = "LTE";
            public const string GT = "GT";
            public const string LT = "LT";

            /// <summary>
            /// Maps a logical comparison operator string representation into its canonical internal tag.
            /// Strips space characters and normalizes casing before evaluation.
            /// </summary>
            /// <param name="op">The raw string representation of the comparison operator.</param>
            /// <returns>A canonical logical comparison identifier, or <c>null</c> if unmapped.</returns>
            public static string? OP_MAP(string op)
            {
                // All spaces are removed before matching, so "> =" becomes ">=" and maps to GTE,
                // and "equals to" maps to EQ. Both "!=" and "<>" map to NE.
                return op.Replace(" ", "").ToUpper() switch
                {
                    EQ or "==" or "EQUAL" or "EQUALS" or "EQUALSTO" => EQ,
                    NE or "!=" or "<>" => NE,
                    GTE or ">=" => GTE,
                    LTE or "<=" => LTE,
                    GT or ">" => GT,
                    LT or "<" => LT,
                    _ => null,
                };
            }
        }

        internal static class SupportedLogicalInComparisonRuleOps
        {
            public const string IN = "IN";
            public const string NIN = "NIN";

            /// <summary>
            /// Maps a set membership comparison operator string representation into its canonical internal tag.
            /// Strips space characters and normalizes casing before evaluation.
            /// </summary>
            /// <param name="op">The raw string representation of the membership comparison operator.</param>
            /// <returns>A canonical membership operation identifier, or <c>null</c> if unmapped.</returns>
            public static string? OP_MAP(string op)
            {
                // After spaces are removed, "n in" also becomes NIN.
                return op.Replace(" ", "").ToUpper() switch
                {
                    IN => IN,
                    NIN => NIN,
                    _ => null,
                };
            }
        }

        internal static class SupportedCSharpAggregateRuleOps
        {
            public const string SUM = "SUM";
            public const string AVG = "AVG";
            public const string COUNT = "COUNT";
            public const string MAX = "MAX";
            public const string MIN = "MIN";

            /// <summary>
            /// Maps a canonical C# aggregation operator string representation into its internal tag identifier.
            /// Strips space characters and normalizes casing before evaluation.
            /// </summary>
            /// <param name="op">The raw string representation of the C# aggregation operator.</param>
            /// <returns>A canonical aggregation operation identifier, or <c>null</c> if unmapped.</returns>
            public static string? OP_MAP(string op)
            {
                // Only the five listed words map, in any casing and with any spaces, so "Sum" and
                // "S UM" both give SUM.
                return op.Replace(" ", "").ToUpper() switch
                {
                    SUM => SUM,
                    AVG => AVG,
                    COUNT => COUNT,
                    MAX => MAX,
                    MIN => MIN,
                    _ => null,
                };
            }
        }

        public static class SupportedSQLAggregateRuleOps
        {
            public const string STDEV = "STDEV";
            public const string STDEVP = "STDEVP";
            public const string VAR = "VAR";
            public const string VARP = "VARP";

            /// <summary>
            /// Maps an SQL aggregation operator string representation into its internal tag identifier.
            /// </summary>
            /// <param name="op">The raw string representation of the SQL aggregation operator.</param>
            /// <returns>A canonical SQL aggregation operation identifier, or <c>null</c> if unmapped.</returns>
            public static string? OP_MAP(string op)
            {
                // The "EF.Functions." prefixed forms are accepted as aliases, so
                // "EF.Functions.StDev" and "stdev" both map to STDEV.
                return op.Replace(" ", "").ToUpper() switch
                {
                    STDEV or "EF.FUNCTIONS.STDEV" => STDEV,
                    STDEVP or "EF.FUNCTIONS.STDEVP" => STDEVP,
                    VAR or "EF.FUNCTIONS.VAR" => VAR,
                    VARP or "EF.FUNCTIONS.VARP" => VARP,
                    _ => null,
                };
            }
        }

        /// <summary>
        /// Prepares a collection of mathematical expressions for arithmetic operations by ensuring they share a consistent type.
        /// </summary>
        /// <param name="expressions">The read-only list of core expression trees to evaluate.</param>
        /// <param name="targetMergeType">An optional target type requirement to merge the expressions into.</param>
        /// <returns>A tuple containing a list of type-converted expressions and a zero constant expression.</returns>
        protected virtual (List<Expression> expressions, Expression declaredValue) PrepareFormMath(IReadOnlyList<Expression> expressions, Type? targetMergeType)
        {
            // A caller-supplied targetMergeType is used without change. Otherwise the type of the
            // first expression is the starting point, so the list must contain at least one
            // expression or expressions[0] throws. Operands of mixed types are widened to the
            // widest type among them, e.g. int and double give double.
            if (targetMergeType == null)
            {
                targetMergeType = expressions[0].Type;
                if (!expressions.All(f => f.Type == expressions[0].Type))
                {
                    if (expressions.Any(f => f.Type == typeof(double?)))
                        targetMergeType = typeof(double?);
                    else if (expressions.Any(f => f.Type == typeof(double)))
                        targetMergeType = typeof(double);
                    else if (expressions.Any(f => f.Type == typeof(float?)))
                        targetMergeType = typeof(float?);
                    else if (expressions.Any(f => f.Type == typeof(float)))
                        targetMergeType = typeof(float);
                    else if (expressions.Any(f => f.Type == typeof(decimal?)))
                        targetMergeType = typeof(decimal?);
                    else if (expressions.Any(f => f.Type == typeof(decimal)))
                        targetMergeType = typeof(decimal);
                    else if (expressions.Any(f => f.Type == typeof(ulong?)))
                        targetMergeType = typeof(ulong?);
                    else if (expressions.Any(f => f.Type == typeof(ulong)))
                        targetMergeType = typeof(ulong);
                    else if (expressions.Any(f => f.Type == typeof(long?)))
                        targetMergeType = typeof(long?);
                    else if (expressions.Any(f => f.Type == typeof(long)))
                        targetMergeType = typeof(long);
                    else if (expressions.Any(f => f.Type == typeof(int?)))
                        targetMergeType = typeof(int?);
                    else if (expressions.Any(f => f.Type == typeof(int)))
                        targetMergeType = typeof(int);
                    else
                        targetMergeType = typeof(double);
                }
            }

            // The zero constant is made from the underlying type and then typed as
            // targetMergeType, because Convert.ChangeType cannot target a Nullable<T> directly.
            // For example, targetMergeType int? gives ChangeType(0, int) and then a constant 0 of
            // type int?.
            var declaredValue = Expression.Constant(Convert.ChangeType(0, Nullable.GetUnderlyingType(targetMergeType) ?? targetMergeType), targetMergeType);

            // Expressions that already have the merge type are returned as they are. Every other
            // expression gets a Convert node, so each item in the result has exactly
            // targetMergeType. Expression.Convert throws when no conversion exists between the two
            // types.
            var preparedExpressions = expressions.Select(f =>
            {
                if (f.Type == targetMergeType)
                    return f;
                return Expression.Convert(f, targetMergeType);
            }).ToList();
            return (preparedExpressions, declaredValue);
        }

        /// <summary>
        /// Attempts to convert an expression argument to a target parameter type, supporting assignability and numeric widenings.
        /// </summary>
        /// <param name="argument">The original expression argument to convert.</param>
        /// <param name="targetType">The target runtime parameter type.</param>
        /// <param name="converted">When successful, the resulting converted expression.</param>
        /// <param name="score">When successful, an integer score representing conversion cost (0=assignable, 1=nullable, 2=numeric widening).</param>
        /// <returns><c>true</c> if conversion is permissible; otherwise, <c>false</c>.</returns>
        protected static bool TryConvertArgument(Expression argument, Type targetType, out Expression converted, out int score)
        {
            converted = argument;
            score = 0;

            // An assignable argument is passed through unchanged at the lowest cost, 0. The early
            // return means no Convert node is added for reference or identity matches. Lifting T
            // to Nullable<T> also counts as assignable to reflection, so it is left to the cost-1
            // branch below, which adds the Convert that Expression.Call and friends need.
            if (targetType.IsAssignableFrom(argument.Type) && Nullable.GetUnderlyingType(targetType) != argument.Type)
                return true;

            // Cost 1 covers lifting T to Nullable<T>, for example int to int?. Cost 2 covers the
            // widening table. Lower totals win in BuildBestCall, so an exact or assignable
            // overload is preferred over a lifted one, and a lifted one over a widened one.
            // Type.GetTypeCode returns Object for any Nullable<T>, so the widening table never
            // matches a nullable source or target.
            if (Nullable.GetUnderlyingType(targetType) == argument.Type)
                score = 1;
            else if (NumericWideningConversions.Contains((Type.GetTypeCode(argument.Type), Type.GetTypeCode(targetType))))
                score = 2;
            else
                return false;

            // Any exception from Expression.Convert is reported as "not convertible" and does not
            // propagate. A bad candidate then only drops out of overload selection.
            try
            {
                converted = Expression.Convert(argument, targetType);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds expression trees for a collection of function call arguments asynchronously.
        /// </summary>
        /// <param name="context">The Common Linq expression builder context containing expression services.</param>
        /// <param name="args">The target function call expression containing the argument declarations.</param>
        /// <param name="cancellationToken">A token to cancel ongoing asynchronous operations.</param>
        /// <returns>An array of constructed <see cref="Expression"/> trees for the function arguments.</returns>
        protected static async Task<Expression[]> BuildArgExpressionsAsync(ICommonLinqExpressionBuilderContext context, IHasCommonLinqFunctionCallExpression args, CancellationToken cancellationToken)
        {
            // A null Args list yields an empty array, not an exception. Arguments are built one at
            // a time in declaration order, so their positions match the target parameters.
            var argExpressions = new Expression[args.Args?.Count ?? 0];
            for (int i = 0; i < argExpressions.Length; i++)
                argExpressions[i] = await args.Args![i].BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false);

            return argExpressions;
        }

        /// <summary>
        /// Creates an <see cref="InvalidOperationException"/> indicating that a target function has no matching overloaded signature for the provided expressions.
        /// </summary>
        /// <param name="func">The string name of the unmatched operation.</param>
        /// <param name="argExpressions">The argument expression sequence that failed resolution.</param>
        /// <returns>A configured <see cref="InvalidOperationException"/>.</returns>
        protected static InvalidOperationException NoOverloadException(string func, Expression[] argExpressions) =>
            new($"Function '{func}' has no overload accepting ({string.Join(", ", argExpressions.Select(a => a.Type.Name))}).");

        /// <summary>
        /// Constructs an expression tree for a static method call on a target system type.
        /// </summary>
        /// <param name="type">The type declaring the static method.</param>
        /// <param name="methodName">The name of the method to locate.</param>
        /// <param name="argExpressions">The argument expression array to invoke the method with.</param>
        /// <param name="prependArgument">An optional expression to place at the beginning of the arguments collection.</param>
        /// <returns>The constructed method call <see cref="Expression"/>.</returns>
        protected static Expression BuildStaticCall(Type type, string methodName, Expression[] argExpressions, Expression? prependArgument = null)
        {
            // Method names are matched ignoring case, so rule text such as "max" finds Max.
            // Generic definitions are skipped because they would need type arguments first.
            // Methods with a params parameter are skipped because arguments are matched one to one
            // with parameters.
            var candidates = type.GetMethods(BindingFlags.Static | BindingFlags.Public)
                .Where(m => !m.IsGenericMethodDefinition
                         && string.Equals(m.Name, methodName, StringComparison.OrdinalIgnoreCase)
                         && m.GetParameters().All(p => !p.IsDefined(typeof(ParamArrayAttribute), inherit: false)));

            // The optional prepended argument becomes the first argument and is scored like any
            // other argument.
            var arguments = prependArgument != null ? [prependArgument, .. argExpressions] : argExpressions;
            return BuildBestCall(candidates, arguments, null)!;
        }

        /// <summary>
        /// Constructs an expression tree for an instance method call on a target object type.
        /// </summary>
        /// <param name="type">The type declaring the instance method.</param>
        /// <param name="methodName">The name of the method to invoke.</param>
        /// <param name="argExpressions">The array of argument expressions to pass to the method.</param>
        /// <returns>The constructed instance method call <see cref="Expression"/>, or <c>null</c> if target instance type resolution fails.</returns>
        protected static Expression? BuildInstanceCall(Type type, string methodName, Expression[] argExpressions)
        {
            // The first argument is taken as the receiver, and the remaining arguments are matched
            // against the method parameters. For example, ("abc", "b") with Contains on string
            // becomes "abc".Contains("b"). With no arguments, or a receiver not assignable to
            // type, null is returned.
            if (argExpressions.Length == 0 || !type.IsAssignableFrom(argExpressions[0].Type))
                return null;

            var candidates = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(m => !m.IsGenericMethodDefinition
                         && string.Equals(m.Name, methodName, StringComparison.OrdinalIgnoreCase)
                         && m.GetParameters().All(p => !p.IsDefined(typeof(ParamArrayAttribute), inherit: false)));

            // The receiver is passed as the instance and not as an argument, so it is excluded
            // from arity matching and scoring.
            return BuildBestCall(candidates, [.. argExpressions.Skip(1)], instance: argExpressions[0]);
        }


        /// <summary>
        /// Each candidate is scored by the summed conversion costs of its arguments. Only a
        /// strictly lower score replaces the current best, so on a tie the first candidate
        /// enumerated wins. Reflection does not guarantee the order of GetMethods. Returns null
        /// when no candidate can be built.
        /// </summary>
        public static Expression? BuildBestCall(IEnumerable<MethodInfo> candidates, Expression[] arguments, Expression? instance)
        {
            (Expression expression, int score)? best = null;

            foreach (var method in candidates)
            {
                // For example, with an int argument, Foo(int) scores 0, Foo(int?) scores 1 and
                // Foo(long) scores 2, so Foo(int) is chosen.
                if (TryBuildCall(method, arguments, out var built, out var score, instance) && (best is null || score < best.Value.score))
                    best = (built!, score);
            }
            return best?.expression;
        }

        private static bool TryBuildCall(MethodInfo method, Expression[] arguments, out Expression? call, out int score, Expression? instance = null)
        {
            call = null;
            score = 0;

            var parameters = method.GetParameters();
            // Arity must match exactly. Optional parameters are not filled in, so a method with
            // defaults is only a candidate when every argument is supplied.
            if (parameters.Length != arguments.Length)
                return false;

            var converted = new Expression[arguments.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                // One inconvertible argument rejects the whole method. The partial converted array
                // is then discarded.
                if (!TryConvertArgument(arguments[i], parameters[i].ParameterType, out converted[i], out var argScore))
                    return false;
                score += argScore;
            }

            // Expression.Call can still reject a method, for example when the instance type does
            // not fit. Such failures are treated as a non-match, so another overload can still be
            // chosen.
            try
            {
                call = instance is null
                    ? Expression.Call(method, converted)
                    : Expression.Call(instance, method, converted);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
