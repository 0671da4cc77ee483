using BuildingBlocks.CommonLinq.Abstractions;

namespace BuildingBlocks.CommonLinq.Contracts;

public partial class CommonLinqFunctionCallExpression : AbstractCommonLinqExpression, IHasCommonLinqFunctionCallExpression
{
}
