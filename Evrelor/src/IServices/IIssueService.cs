/*
 * Read-only contract for issues: a list chosen by the closed flag, and one issue by Guid.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evrelor.Models;

namespace Evrelor.IServices
{
    public interface IIssueService
    {
        Task<List<Issue>> GetIssues(bool closed);

        Task<Issue> GetIssue(Guid id);
    }
}
