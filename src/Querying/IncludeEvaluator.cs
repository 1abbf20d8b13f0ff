/*
 * Turns each include entry of a specification into a string include for Entity Framework Core. For
 * each entry, Include walks the ThenInclude chain, gets a member path for each level from GetPath,
 * and joins the levels with dots, so a nested include becomes one path such as "Author.Books".
 */
using Microsoft.EntityFrameworkCore;
using Privivio.Data.Models;
using System.Linq.Expressions;

namespace Privivio.Data.Querying;

/// <summary>
/// Turns the <see cref="IIncludeInformation"/> of a specification into Entity Framework Core includes.
/// </summary>
public class IncludeEvaluator<T> : IIncludeEvaluator<T> where T : class, IEntity
{
    /// <inheritdoc/>
    public IQueryable<T> Include(IQueryable<T> query, List<IIncludeInformation> includes)
    {
        foreach (var include in includes)
        {
            var path = new List<string>();
            for (IIncludeInformation? information = include; information is not null; information = information.ThenIncludeInformation)
                path.Add(GetPath(information));

            query = query.Include(string.Join('.', path));
            // Split querying applies to the whole query, so one entry that asks for it turns it on
            // for every include.
            if (include.AsSplitQuery)
                query = query.AsSplitQuery();
        }
        return query;
    }

    /// <summary>
    /// The navigation path that the expression of an include names, such as "Customer.Orders".
    /// </summary>
    private static string GetPath(IIncludeInformation information)
    {
        // GetExpression is generic, and its type arguments are known only at run time from
        // GetOriginType and GetIncludeType, so it is called through reflection.
        var expression = (LambdaExpression)typeof(IIncludeInformation)
            .GetMethod(nameof(IIncludeInformation.GetExpression))!
            .MakeGenericMethod(information.GetOriginType(), information.GetIncludeType())
            .Invoke(information, null)!;

        var members = new List<string>();
        // Walking inward from the body and inserting each name at the front turns x =>
        // x.Customer.Orders into "Customer.Orders". A body that is not a member access, such as a
        // cast, yields an empty path.
        for (var member = expression.Body as MemberExpression; member is not null; member = member.Expression as MemberExpression)
            members.Insert(0, member.Member.Name);
        return string.Join('.', members);
    }
}
