/*
 * Builds an object-initialiser expression from a map of member names to child rules.
 * BuildExpressionAsync builds each child value, then picks the target type, either by generating
 * one from the names and value types or by resolving ClrType through the context. It returns new T
 * { member = value, ... }, with each binding made by BindMember.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqInitObjectExpressions
{
	public class CommonLinqInitObjectExpressionBuilderService
		: AbstractCommonLinqInitObjectExpressionBuilderService
	{
		public override bool CanBuildExpression(
			ICommonLinqExpressionBuilderContext context,
			IHasCommonLinqInitObjectExpression args)
		{
			// Every node is accepted here; all checks happen in BuildExpressionAsync.
			return true;
		}

		public override async Task<Expression> BuildExpressionAsync(
			ICommonLinqExpressionBuilderContext context,
			IHasCommonLinqInitObjectExpression args,
			CancellationToken cancellationToken)
		{
			if (args.RulesMap.Count == 0)
			{
				throw new ArgumentException( "RulesMap can't be empty." ,nameof(args));
			}

			List<(string key, Expression expr)> values = new List<(string key, Expression expr)>();

			foreach (KeyValuePair<string, Contracts.CommonLinqExpression> argsRuleKvp in args.RulesMap)
			{
				values.Add((
					argsRuleKvp.Key, 
					await argsRuleKvp.Value.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false)))
					;
			}

			Type type;
			// A type is generated when IsRuntime is set or when ClrType is null or empty, so an
			// absent ClrType never goes through name resolution.
			if (args.IsRuntime || string.IsNullOrEmpty(args.ClrType))
			{
				type = await context.GenerateTypeAsync(string.Empty,
					values.Select(v => (v.key, v.expr.Type)),
					cancellationToken).ConfigureAwait(false);
			}
			else
			{
				type = context.TryGetType(args.ClrType, out Type clrType) ? clrType :
					throw new System.IO.InvalidDataException($"Type not found {args.ClrType}");
			}

			// This applies to generated and resolved types alike, because Expression.New(type)
			// needs a parameterless constructor.
			if (type.GetConstructor(Type.EmptyTypes) is null)
			{
				throw new InvalidOperationException($"Type '{type.FullName}' must have a public parameterless constructor to be initialized.");
			}

			return Expression.MemberInit(
				Expression.New(type),
				values.Select(v => BindMember(type, v.key, v.expr)).ToList());

		}
	}
}
