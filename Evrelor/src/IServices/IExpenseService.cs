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

        /// <summary>
        /// The user's active expense categories by name.
        /// </summary>
        Task<List<ExpenseCategory>> GetCategories();

        /// <summary>
        /// Stores the expense with its lines, flagged for the next sync; false when nothing was
        /// stored.
        /// </summary>
        Task<bool> SaveExpense(Expense expense, IList<ExpenseProduct> lines);
    }
}
