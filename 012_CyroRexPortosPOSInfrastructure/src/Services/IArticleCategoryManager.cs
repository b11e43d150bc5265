/*
 * Service that loads all article categories asynchronously as a read-only list, with cancellation.
 */
using CyroRex.mPOS.Core.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public interface IArticleCategoryManager
    {
        Task<IReadOnlyList<ArticleCategory>> GetAllAsync(CancellationToken token);
    }
}
