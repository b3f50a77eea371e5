using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evrelor.Models;

namespace Evrelor.IServices
{
    public interface IExpenseService
    {
        Task<List<Expense>> GetExpenses(int offset = 0, int limit = 0);

        Task<List<Expense>> SearchExpenses(string searchKey, int limit = 0);

        Task<Expense> GetExpenseDetail(Guid id);
    }
}
