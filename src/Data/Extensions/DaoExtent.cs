/*
 * Extension methods on IDao that expand shorthand arguments into the specification-and-expression
 * calls IDao itself takes. Most of them do one or both of two things: wrap a bare predicate in a
 * new Specification<T> with only Criteria set, and construct a mapper from a type argument through
 * new() to read its Mapper or GroupByMapper expression. Overloads with a mapper context assign
 * MapperContext on that fresh mapper before the expression is read. The result goes to the
 * matching IDao method with the caller's cancellation token, and a few overloads chain through
 * others here first, as the entity and entity-list deletes do on their way to IDao.DeleteAsync.
 */
using System;
using Privivio.Data.Querying;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using LinqExpr = System.Linq.Expressions.Expression;
using Privivio.Data.Models;

namespace Privivio.Data.Extents
{
    public static class DaoExtent
    {
        /// <summary>
        /// Awaits the IDao call and returns its bool, whereas the sibling overloads hand back
        /// IDao's task directly; the cancellation token flows through unchanged either way.
        /// </summary>
        public static async Task<bool> AnyAsync<T>(this IDao dao,
            System.Linq.Expressions.Expression<Func<T, bool>> criteria,
            CancellationToken cancellationToken = default) where T: class, IEntity, new()
        {
            // Only Criteria is set, so every other member of the Specification<T> keeps the value
            // its constructor gives it; every predicate overload below builds its specification
            // the same way.
            return await dao.AnyAsync(new Specification<T>
            {
                Criteria = criteria
            }, cancellationToken);
        } 
        
        
        /// <summary>
        /// Same wrapping as AnyAsync, but IDao's task is returned directly rather than awaited
        /// here.
        /// </summary>
        public static Task<int> CountAsync<T>(this IDao dao,
            System.Linq.Expressions.Expression<Func<T, bool>> criteria,
            CancellationToken cancellationToken = default) where T: class, IEntity, new()
        {
            return dao.CountAsync(new Specification<T>
            {
                Criteria = criteria
            }, cancellationToken);
        } 
        
        /// <summary>
        /// Deletes by Id alone: no other property of entity reaches the specification, so any
        /// instance carrying the right Id deletes the same rows. A null entity throws
        /// NullReferenceException at entity.Id before IDao is called.
        /// </summary>
        public static Task DeleteAsync<T>(this IDao dao,
            T entity,
            CancellationToken cancellationToken = default) 
            where T: class, IEntity, new()
        {
            // The explicit <T> is required because a string argument gives the compiler nothing to
            // infer T from; with it, the call binds to the single-id overload below.
            return DeleteAsync<T>(dao, entity.Id, cancellationToken);
        }
        
        /// <summary>
        /// Each entity is reduced to its Id and handed to the id-list overload, so this ends in one
        /// IDao.DeleteAsync call with a Contains criteria rather than one call per entity.
        /// </summary>
        public static Task DeleteAsync<T>(this IDao dao,
            IEnumerable<T> entities,
            CancellationToken cancellationToken = default) where T: class, IEntity, new()
        {
            // Select is deferred, so entities is not read here; it is enumerated whenever the id
            // sequence captured in the criteria is, and a null entry throws only then. Entities
            // with Ids "a" and "b" give a criteria equivalent to t => {"a", "b"}.Contains(t.Id).
            return DeleteAsync<T>(dao, entities.Select(e => e.Id), cancellationToken);
        }

        /// <summary>
        /// Duplicate ids are harmless because Contains only asks membership; an empty sequence
        /// makes the criteria false for every entity.
        /// </summary>
        public static Task DeleteAsync<T>(this IDao dao,
            IEnumerable<string> ids,
            CancellationToken cancellationToken = default) where T: class, IEntity, new()
        {
            return dao.DeleteAsync(new Specification<T>
            {
                Criteria = t => ids.Contains(t.Id)
            }, cancellationToken);
        }

        /// <summary>
        /// Builds an equality criteria on Id with id captured by the closure; an id equal to no
        /// entity's Id makes the criteria false for every entity.
        /// </summary>
        public static Task DeleteAsync<T>(this IDao dao,
            string id,
            CancellationToken cancellationToken = default) where T : class, IEntity, new()
        {
            return dao.DeleteAsync(new Specification<T>
            {
                Criteria = t => t.Id == id
            }, cancellationToken);
        }
        
        
        /// <summary>
        /// The general form: the entity, id and id-list overloads above all narrow to a
        /// Criteria-only specification of this same shape.
        /// </summary>
        public static Task DeleteAsync<T>(this IDao dao,
            System.Linq.Expressions.Expression<Func<T, bool>> criteria,
            CancellationToken cancellationToken = default) where T: class, IEntity, new()
        {
            return dao.DeleteAsync(new Specification<T>
            {
                Criteria = criteria
            }, cancellationToken);
        }
        
        
        /// <summary>
        /// The T? return type leaves room for IDao to report no match as null.
        /// </summary>
        public static Task<T?> FirstOrDefaultAsync<T>(this IDao dao,
            System.Linq.Expressions.Expression<Func<T, bool>> criteria,
            CancellationToken cancellationToken = default) where T: class, IEntity, new()
        {
            return dao.FirstOrDefaultAsync(new Specification<T>
            {
                Criteria = criteria
            }, cancellationToken);
        }
        
        /// <summary>
        /// Returns IDao's read-only list as is; this method adds no ordering or paging of its own.
        /// </summary>
        public static Task<IReadOnlyList<T>> ListAsync<T>(this IDao dao, 
            System.Linq.Expressions.Expression<Func<T, bool>> criteria,
            CancellationToken cancellationToken = default) where T : class, IEntity, new()
        {
            return dao.ListAsync(new Specification<T> 
            {
                Criteria = criteria 
            }, cancellationToken);
        }




        /// <summary>
        /// TSelect is both the result type and its own mapper: a throwaway instance exists only so
        /// its Mapper expression can be read, and results come from that expression, not from this
        /// instance. Because TSelect appears only in constraints, callers must write out both type
        /// arguments.
        /// </summary>
        public static Task<IReadOnlyList<TSelect>> SelectAllAsync<T, TSelect>(this IDao dao,
            CancellationToken cancellationToken = default)
            where T : class, IEntity, new()
            where TSelect : ISelectMapper<T, TSelect>, new()
        {
            var hydrator = new TSelect();
            return dao.SelectAllAsync<T, TSelect>(hydrator.Mapper, cancellationToken);
        }

        /// <summary>
        /// TMapper supplies the expression while TSelect stays unconstrained, so the result type
        /// needs no parameterless constructor and implements no mapper interface.
        /// </summary>
        public static Task<IReadOnlyList<TSelect>> SelectAllAsync<T, TSelect, TMapper>(this IDao dao,
            CancellationToken cancellationToken = default)
            where T : class, IEntity, new()
            where TMapper : ISelectMapper<T, TSelect>, new()
        {
            var hydrator = new TMapper();
            return dao.SelectAllAsync<T, TSelect>(hydrator.Mapper, cancellationToken);
        }

        /// <summary>
        /// Here TSelect is its own mapper and also accepts mapperContext; a new instance per call
        /// keeps one call's context out of another's.
        /// </summary>
        public static Task<IReadOnlyList<TSelect>> SelectAllAsync<T, TSelect, TContext>(this IDao dao,
            TContext mapperContext,
            CancellationToken cancellationToken = default)
            where T : class, IEntity, new() 
            where TSelect : ISelectMapperWithContext<T, TSelect, TContext>, new()
        {
            // The object initializer assigns MapperContext before Mapper is read on the next
            // statement, so the expression Mapper returns can depend on that context.
            var hydrator = new TSelect
            {
                MapperContext = mapperContext
            };
            
            return dao.SelectAllAsync<T, TSelect>(hydrator.Mapper, cancellationToken);
        }
        
        /// <summary>
        /// The caller's specification is passed through as given, with every setting it carries;
        /// only the mapper comes from TSelect.
        /// </summary>
        public static Task<IReadOnlyList<TSelect>> SelectAsync<T, TSelect>(this IDao dao,
            ISpecification<T> spec,
            CancellationToken cancellationToken = default)
            where T : class, IEntity, new()
            where TSelect : ISelectMapper<T, TSelect>, new()
        {
            var hydrator = new TSelect();
            return dao.SelectAsync<T, TSelect>(spec, hydrator.Mapper, cancellationToken);
        }


        /// <summary>
        /// Specification counterpart of the TMapper SelectAllAsync overload; TSelect again carries
        /// no constraint.
        /// </summary>
        public static Task<IReadOnlyList<TSelect>> SelectAsync<T, TSelect, TMapper>(this IDao dao,
            ISpecification<T> spec,
            CancellationToken cancellationToken = default) 
            where T : class, IEntity, new()
            where TMapper : ISelectMapper<T, TSelect>, new()
        {
            var hydrator = new TMapper();
            return dao.SelectAsync<T, TSelect>(spec, hydrator.Mapper, cancellationToken);
        }

        /// <summary>
        /// Context is set on the new TSelect before Mapper is read; the predicate-with-context
        /// overload below chains into this one.
        /// </summary>
        public static Task<IReadOnlyList<TSelect>> SelectAsync<T, TSelect, TContext>(this IDao dao,
            ISpecification<T> spec,
            TContext mapperContext,
            CancellationToken cancellationToken = default) 
            where T : class, IEntity, new()
            where TSelect : ISelectMapperWithContext<T, TSelect, TContext>, new()
        {
            var hydrator = new TSelect
            {
                MapperContext = mapperContext
            };
            return dao.SelectAsync<T, TSelect>(spec, hydrator.Mapper, cancellationToken);
        } 
        
        /// <summary>
        /// All four type arguments must be written out: TSelect and TMapper cannot be inferred from
        /// the arguments, and C# does not accept a partial type-argument list. The
        /// predicate-with-context-and-mapper overload below chains into this one.
        /// </summary>
        public static Task<IReadOnlyList<TSelect>> SelectAsync<T, TSelect, TContext, TMapper>(this IDao dao,
            ISpecification<T> spec,
            TContext mapperContext,
            CancellationToken cancellationToken = default) 
            where T : class, IEntity, new()
            where TMapper: ISelectMapperWithContext<T, TSelect, TContext>, new()
        {
            var hydrator = new TMapper
            {
                MapperContext = mapperContext
            };

            return dao.SelectAsync<T, TSelect>(spec, hydrator.Mapper, cancellationToken);
        }

        
        
        /// <summary>
        /// Wraps criteria in a Criteria-only Specification&lt;T&gt; and pairs it with TSelect's own
        /// Mapper.
        /// </summary>
        public static Task<IReadOnlyList<TSelect>> SelectAsync<T, TSelect>(this IDao dao,
            System.Linq.Expressions.Expression<Func<T, bool>> criteria,
            CancellationToken cancellationToken = default)
            where T : class, IEntity, new()
            where TSelect : ISelectMapper<T, TSelect>, new()
        {
            var hydrator = new TSelect();

            var spec = new Specification<T>
            {
                Criteria = criteria
            };
            return dao.SelectAsync<T, TSelect>(spec, hydrator.Mapper, cancellationToken);
        }

        /// <summary>
        /// TMapper variant of the predicate overload above, building the same specification.
        /// </summary>
        public static Task<IReadOnlyList<TSelect>> SelectAsync<T, TSelect, TMapper>(this IDao dao,
            System.Linq.Expressions.Expression<Func<T, bool>> criteria,
            CancellationToken cancellationToken = default)
            where T : class, IEntity, new() 
            where TMapper : ISelectMapper<T, TSelect>, new()
        {
            var hydrator = new TMapper();

            var spec = new Specification<T>
            {
                Criteria = criteria
            };
            return dao.SelectAsync<T, TSelect>(spec, hydrator.Mapper, cancellationToken);
        }

        /// <summary>
        /// Takes the mapping expression directly, so no mapper type is constructed and TSelect
        /// needs no constraint.
        /// </summary>
        public static Task<IReadOnlyList<TSelect>> SelectAsync<T, TSelect>(this IDao dao,
            System.Linq.Expressions.Expression<Func<T, bool>> criteria,
            System.Linq.Expressions.Expression<Func<T, TSelect>> mapper,
            CancellationToken cancellationToken = default) where T : class, IEntity, new()
        {
            var spec = new Specification<T>
            {
                Criteria = criteria
            };
            return dao.SelectAsync<T, TSelect>(spec, mapper, cancellationToken);
        }
        
        
        /// <summary>
        /// Builds the specification and forwards to the specification-plus-context overload, where
        /// the TSelect mapper is created and its context set.
        /// </summary>
        public static Task<IReadOnlyList<TSelect>> SelectAsync<T, TSelect, TContext>(this IDao dao,
            System.Linq.Expressions.Expression<Func<T, bool>> criteria,
            TContext mapperContext,
            CancellationToken cancellationToken = default) where T : class, IEntity, new() 
            where TSelect : ISelectMapperWithContext<T, TSelect, TContext>, new()
        {
            // Typing spec as ISpecification<T> makes it match the specification overload's
            // parameter type exactly.
            ISpecification<T> spec = new Specification<T>
            {
                Criteria = criteria
            };
            return SelectAsync<T, TSelect, TContext>(dao, spec, mapperContext, cancellationToken);
        }
        
        public static Task<IReadOnlyList<TSelect>> SelectAsync<T, TSelect, TContext, TMapper>(this IDao dao,
            System.Linq.Expressions.Expression<Func<T, bool>> criteria,
            TContext mapperContext,
            CancellationToken cancellationToken = default) where T : class, IEntity, new() 
            where TMapper : ISelectMapperWithContext<T, TSelect, TContext>, new()
        {
            ISpecification<T> spec = new Specification<T>
            {
                Criteria = criteria
            };
            // Same forwarding as above, into the four-type-argument specification overload that
            // builds TMapper with the context.
            return SelectAsync<T, TSelect, TContext, TMapper>(dao, spec, mapperContext, cancellationToken);
        }


        /// <summary>
        /// TSelect is built only to read Mapper; the id goes to IDao.SelectByIdAsync unchanged,
        /// with no lookup or filtering here.
        /// </summary>
        public static Task<TSelect?> SelectByIdAsync<T, TSelect>(this IDao dao,
            string id,
            CancellationToken cancellationToken = default) where T: class, IEntity, new() where TSelect : ISelectMapper<T, TSelect>, new()
        {
            var selector = new TSelect();
            return dao.SelectByIdAsync<T, TSelect>(id, selector.Mapper, cancellationToken);
        }
        
        /// <summary>
        /// TSelect is unconstrained here, so TSelect? means default(TSelect) for a value type
        /// rather than a nullable wrapper; for a reference type it allows null.
        /// </summary>
        public static Task<TSelect?> SelectByIdAsync<T, TSelect, TMapper>(this IDao dao,
            string id,
            CancellationToken cancellationToken = default) where T: class, IEntity, new() where TMapper : ISelectMapper<T, TSelect>, new()
        {
            var selector = new TMapper();
            return dao.SelectByIdAsync<T, TSelect>(id, selector.Mapper, cancellationToken);
        }
        
        public static Task<TSelect?> SelectByIdAsync<T, TSelect, TContext>(this IDao dao,
            string id,
            TContext mapperContext,
            CancellationToken cancellationToken = default) where T: class, IEntity, new() where TSelect : ISelectMapperWithContext<T, TSelect, TContext>, new()
        {
            // MapperContext is assigned before Mapper is read, as in the list overloads.
            var selector = new TSelect
            {
                MapperContext = mapperContext
            };
            return dao.SelectByIdAsync<T, TSelect>(id, selector.Mapper, cancellationToken);
        }
        
        /// <summary>
        /// TMapper receives the context and supplies the expression; TSelect is only the result
        /// type.
        /// </summary>
        public static Task<TSelect?> SelectByIdAsync<T, TSelect, TContext, TMapper>(this IDao dao,
            string id,
            TContext mapperContext,
            CancellationToken cancellationToken = default) where T: class, IEntity, new() where TMapper : ISelectMapperWithContext<T, TSelect, TContext>, new()
        {
            var selector = new TMapper
            {
                MapperContext = mapperContext
            };
            return dao.SelectByIdAsync<T, TSelect>(id, selector.Mapper, cancellationToken);
        }

        
        /// <summary>
        /// Takes a full specification plus context; unlike the predicate forms below, any settings
        /// on spec beyond Criteria reach IDao.
        /// </summary>
        public static Task<TSelect?> SelectFirstOrDefaultAsync<T, TSelect, TContext>(this IDao dao, 
            ISpecification<T> spec,
            TContext mapperContext,
            CancellationToken cancellationToken = default)
            where T: class, IEntity, new()
            where TSelect: ISelectMapperWithContext<T, TSelect, TContext>, new()
        {
            var hydrator = new TSelect
            {
                MapperContext = mapperContext
            };
            return dao.SelectFirstOrDefaultAsync<T, TSelect>(spec, hydrator.Mapper, cancellationToken);
        }
        
        public static Task<TSelect?> SelectFirstOrDefaultAsync<T, TSelect, TContext, TMapper>(this IDao dao, 
            ISpecification<T> spec,
            TContext mapperContext,
            CancellationToken cancellationToken = default)
            where T: class, IEntity, new()
            where TMapper: ISelectMapperWithContext<T, TSelect, TContext>, new()
        {
            var hydrator = new TMapper
            {
                MapperContext = mapperContext
            };
            return dao.SelectFirstOrDefaultAsync<T, TSelect>(spec, hydrator.Mapper, cancellationToken);
        }
        
        
        /// <summary>
        /// No-context form: a parameterless TSelect instance supplies the mapper.
        /// </summary>
        public static Task<TSelect?> SelectFirstOrDefaultAsync<T, TSelect>(this IDao dao, 
            ISpecification<T> spec,
            CancellationToken cancellationToken = default)
            where T: class, IEntity, new()
            where TSelect: ISelectMapper<T, TSelect>, new()
        {
            var hydrator = new TSelect();
            return dao.SelectFirstOrDefaultAsync<T, TSelect>(spec, hydrator.Mapper, cancellationToken);
        }

        public static Task<TSelect?> SelectFirstOrDefaultAsync<T, TSelect, TMapper>(this IDao dao, 
            ISpecification<T> spec,
            CancellationToken cancellationToken = default)
            where T: class, IEntity, new()
            where TMapper: ISelectMapper<T, TSelect>, new()
        {
            var hydrator = new TMapper();
            return dao.SelectFirstOrDefaultAsync<T, TSelect>(spec, hydrator.Mapper, cancellationToken);
        }

        /// <summary>
        /// The mapper instance is created before the Specification&lt;T&gt; is built inline as the
        /// first argument, so a TSelect constructor that throws stops the call before any
        /// specification exists.
        /// </summary>
        public static Task<TSelect?> SelectFirstOrDefaultAsync<T, TSelect>(this IDao dao, 
            System.Linq.Expressions.Expression<Func<T, bool>> criteria,
            CancellationToken cancellationToken = default)
            where T: class, IEntity, new()
            where TSelect: ISelectMapper<T, TSelect>, new()
        {
            var selector = new TSelect();
            return dao.SelectFirstOrDefaultAsync<T, TSelect>(new Specification<T>
            {
                Criteria = criteria
            }, selector.Mapper, cancellationToken);
        }
        
        /// <summary>
        /// Accepts the mapping expression directly, with no mapper type and no constraint on
        /// TSelect.
        /// </summary>
        public static Task<TSelect?> SelectFirstOrDefaultAsync<T, TSelect>(this IDao dao, 
            System.Linq.Expressions.Expression<Func<T, bool>> criteria,
            System.Linq.Expressions.Expression<Func<T, TSelect>> mapper,
            CancellationToken cancellationToken = default)
            where T: class, IEntity, new()
        {
            return dao.SelectFirstOrDefaultAsync<T, TSelect>(new Specification<T>
            {
                Criteria = criteria
            }, mapper, cancellationToken);
        }

        public static Task<TSelect?> SelectFirstOrDefaultAsync<T, TSelect, TMapper>(this IDao dao, 
            System.Linq.Expressions.Expression<Func<T, bool>> criteria,
            CancellationToken cancellationToken = default)
            where T: class, IEntity, new()
            where TMapper: ISelectMapper<T, TSelect>, new()
        {
            var selector = new TMapper();
            return dao.SelectFirstOrDefaultAsync<T, TSelect>(new Specification<T>
            {
                Criteria = criteria
            }, selector.Mapper, cancellationToken);
        }
        
        /// <summary>
        /// Context is assigned before Mapper is read; the specification is then built inline from
        /// criteria.
        /// </summary>
        public static Task<TSelect?> SelectFirstOrDefaultAsync<T, TSelect, TContext>(this IDao dao, 
            System.Linq.Expressions.Expression<Func<T, bool>> criteria,
            TContext mapperContext,
            CancellationToken cancellationToken = default)
            where T: class, IEntity, new()
            where TSelect: ISelectMapperWithContext<T, TSelect, TContext>, new()
        {
            var hydrator = new TSelect
            {
                MapperContext = mapperContext
            };
            return dao.SelectFirstOrDefaultAsync<T, TSelect>(new Specification<T>
            {
                Criteria = criteria
            }, hydrator.Mapper, cancellationToken);
        }
        
        /// <summary>
        /// Same as above, with TMapper holding the context and supplying the expression.
        /// </summary>
        public static Task<TSelect?> SelectFirstOrDefaultAsync<T, TSelect, TContext, TMapper>(this IDao dao, 
            System.Linq.Expressions.Expression<Func<T, bool>> criteria,
            TContext mapperContext,
            CancellationToken cancellationToken = default)
            where T: class, IEntity, new()
            where TMapper: ISelectMapperWithContext<T, TSelect, TContext>, new()
        {
            var hydrator = new TMapper
            {
                MapperContext = mapperContext
            };
            return dao.SelectFirstOrDefaultAsync<T, TSelect>(new Specification<T>
            {
                Criteria = criteria
            }, hydrator.Mapper, cancellationToken);
        }
        
        /// <summary>
        /// Passes spec, the groupBy key expression and TSelect's GroupByMapper to IDao; as the
        /// explicit-mapper overload's signature shows, that mapper takes an IGrouping&lt;TKey,
        /// T&gt; and yields one TSelect.
        /// </summary>
        public static Task<IReadOnlyList<TSelect>> SelectGroupBy<T, TKey, TSelect>(this IDao dao,
            ISpecification<T> spec,
            System.Linq.Expressions.Expression<Func<T, TKey>> groupBy,
            System.Threading.CancellationToken cancellationToken = default)
            where T: class, IEntity, new()
            where TSelect: ISelectGroupByMapper<T, TKey, TSelect>, new()
        {
            var hydrator = new TSelect();
            return dao.SelectGroupBy<T, TKey, TSelect>(spec, groupBy, hydrator.GroupByMapper,  cancellationToken);
        }
        
        /// <summary>
        /// TMapper supplies GroupByMapper, leaving TSelect free of constraints.
        /// </summary>
        public static Task<IReadOnlyList<TSelect>> SelectGroupBy<T, TKey, TSelect, TMapper>(this IDao dao,
            ISpecification<T> spec,
            System.Linq.Expressions.Expression<Func<T, TKey>> groupBy,
            System.Threading.CancellationToken cancellationToken = default)
            where T: class, IEntity, new()
            where TMapper: ISelectGroupByMapper<T, TKey, TSelect>, new()
        {
            var hydrator = new TMapper();
            return dao.SelectGroupBy<T, TKey, TSelect>(spec, groupBy, hydrator.GroupByMapper,  cancellationToken);
        }
        
        /// <summary>
        /// Context is assigned before GroupByMapper is read, so the group mapping expression can
        /// depend on it.
        /// </summary>
        public static Task<IReadOnlyList<TSelect>> SelectGroupBy<T, TKey, TSelect, TContext>(this IDao dao,
            ISpecification<T> spec,
            System.Linq.Expressions.Expression<Func<T, TKey>> groupBy,
            TContext mapperContext,
            System.Threading.CancellationToken cancellationToken = default)
            where T: class, IEntity, new()
            where TSelect: ISelectGroupByMapperWithContext<T, TKey, TSelect, TContext>, new()
        {
            var hydrator = new TSelect
            {
                MapperContext = mapperContext
            };
            return dao.SelectGroupBy<T, TKey, TSelect>(spec, groupBy, hydrator.GroupByMapper,  cancellationToken);
        }
        
        public static Task<IReadOnlyList<TSelect>> SelectGroupBy<T, TKey, TSelect, TContext, TMapper>(this IDao dao,
            ISpecification<T> spec,
            System.Linq.Expressions.Expression<Func<T, TKey>> groupBy,
            TContext mapperContext,
            System.Threading.CancellationToken cancellationToken = default)
            where T: class, IEntity, new()
            where TMapper: ISelectGroupByMapperWithContext<T, TKey, TSelect, TContext>, new()
        {
            var hydrator = new TMapper
            {
                MapperContext = mapperContext
            };
            return dao.SelectGroupBy<T, TKey, TSelect>(spec, groupBy, hydrator.GroupByMapper,  cancellationToken);
        }
        
        
        /// <summary>
        /// Explicit-mapper form: the mapper's parameter is an IGrouping&lt;TKey, T&gt; and it
        /// returns a TSelect, so no mapper type is built.
        /// </summary>
        public static Task<IReadOnlyList<TSelect>> SelectGroupBy<T, TKey, TSelect>(this IDao dao,
            System.Linq.Expressions.Expression<Func<T, bool>> criteria,
            System.Linq.Expressions.Expression<Func<T, TKey>> groupBy,
            System.Linq.Expressions.Expression<Func<IGrouping<TKey, T>, TSelect>> mapper, 
            System.Threading.CancellationToken cancellationToken = default)
            where T: class, IEntity, new()
        {
            return dao.SelectGroupBy<T, TKey, TSelect>(new Specification<T>
                {
                    Criteria = criteria
                }, 
                groupBy, 
                mapper, 
                cancellationToken);
        }
        
        /// <summary>
        /// Predicate counterparts of the specification group-by overloads start here: each wraps
        /// criteria in a Criteria-only Specification&lt;T&gt; and builds its mapper the same way as
        /// its specification twin.
        /// </summary>
        public static Task<IReadOnlyList<TSelect>> SelectGroupBy<T, TKey, TSelect>(this IDao dao,
            System.Linq.Expressions.Expression<Func<T, bool>> criteria,
            System.Linq.Expressions.Expression<Func<T, TKey>> groupBy, 
            System.Threading.CancellationToken cancellationToken = default)
            where T: class, IEntity, new()
            where TSelect: ISelectGroupByMapper<T, TKey, TSelect>, new()
        {
            var hydrator = new TSelect();
            return dao.SelectGroupBy<T, TKey, TSelect>(new Specification<T>
            {
                Criteria = criteria
            }, groupBy, hydrator.GroupByMapper,  cancellationToken);
        }
        
        public static Task<IReadOnlyList<TSelect>> SelectGroupBy<T, TKey, TSelect, TMapper>(this IDao dao,
            System.Linq.Expressions.Expression<Func<T, bool>> criteria,
            System.Linq.Expressions.Expression<Func<T, TKey>> groupBy,
            System.Threading.CancellationToken cancellationToken = default)
            where T: class, IEntity, new()
            where TMapper: ISelectGroupByMapper<T, TKey, TSelect>, new()
        {
            var hydrator = new TMapper();
            return dao.SelectGroupBy<T, TKey, TSelect>(new Specification<T>
            {
                Criteria = criteria
            }, groupBy, hydrator.GroupByMapper,  cancellationToken);
        }
        
        public static Task<IReadOnlyList<TSelect>> SelectGroupBy<T, TKey, TSelect, TContext>(this IDao dao,
            System.Linq.Expressions.Expression<Func<T, bool>> criteria,
            System.Linq.Expressions.Expression<Func<T, TKey>> groupBy,
            TContext mapperContext,
            System.Threading.CancellationToken cancellationToken = default)
            where T: class, IEntity, new()
            where TSelect: ISelectGroupByMapperWithContext<T, TKey, TSelect, TContext>, new()
        {
            var hydrator = new TSelect
            {
                MapperContext = mapperContext
            };
            return dao.SelectGroupBy<T, TKey, TSelect>(new Specification<T>
            {
                Criteria = criteria
            }, groupBy, hydrator.GroupByMapper,  cancellationToken);
        }
        
        /// <summary>
        /// Predicate form with both context and TMapper; all five type arguments must be written
        /// out.
        /// </summary>
        public static Task<IReadOnlyList<TSelect>> SelectGroupBy<T, TKey, TSelect, TContext, TMapper>(this IDao dao,
            System.Linq.Expressions.Expression<Func<T, bool>> criteria,
            System.Linq.Expressions.Expression<Func<T, TKey>> groupBy,
            TContext mapperContext,
            System.Threading.CancellationToken cancellationToken = default)
            where T: class, IEntity, new()
            where TMapper: ISelectGroupByMapperWithContext<T, TKey, TSelect, TContext>, new()
        {
            var hydrator = new TMapper
            {
                MapperContext = mapperContext
            };
            return dao.SelectGroupBy<T, TKey, TSelect>(new Specification<T>
            {
                Criteria = criteria
            }, groupBy, hydrator.GroupByMapper,  cancellationToken);
        }


        /// <summary>
        /// updater is a plain Action&lt;T&gt; delegate, not an expression tree like criteria, and
        /// it goes to IDao.UpdateAsync unchanged alongside the wrapped specification.
        /// </summary>
        public static Task UpdateAsync<T>(this IDao dao, 
            System.Linq.Expressions.Expression<Func<T, bool>> criteria, 
            Action<T> updater, 
            System.Threading.CancellationToken cancellationToken = default)
            where T: class, IEntity, new()
        {
            return dao.UpdateAsync(new Specification<T>
            {
                Criteria = criteria
            }, updater, cancellationToken);
        }
        
        
    }
}
