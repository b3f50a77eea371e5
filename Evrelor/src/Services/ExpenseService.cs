/*
 * Reads and writes the current user's expenses in the local database, returning already-completed
 * tasks around synchronous queries. Listing and searching load whole tables into memory, keep
 * active rows, order them by edit date (newest first) and then by expense date, and attach each
 * expense's user and category. Detail loading also attaches media links with their media and the
 * active product lines in position order. Saving writes the lines and the expense in one
 * transaction and flags every changed row for sync. Related rows match on a positive server id or
 * on a non-empty local Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evrelor.IServices;
using Evrelor.Models;
using Xamarin.Forms.Extensions;

namespace Evrelor.Services
{
    public class ExpenseService : BaseService, IExpenseService
    {
        public ExpenseService()
        {
        }

        /// <summary>
        /// An offset or limit of zero or less is ignored. For example, offset 20 with limit 10
        /// returns items 21 to 30 of the ordering.
        /// </summary>
        public Task<List<Expense>> GetExpenses(int offset = 0, int limit = 0)
        {

            // FindAll yields a materialized list, so the loop below and the final ToList see the
            // same objects, and the relations set in the loop are kept.
            IEnumerable<Expense> orders = App.LocalDb.Table<Expense>().ToList().FindAll(inv => inv.UserId == CurrentUser.Id && inv.IsActif == 1).OrderByDescending(iv => iv.EditDate).ThenBy(iv => iv.ExDate);
            if (offset > 0)
                orders = orders.Skip(offset);
            if (limit > 0)
                orders = orders.Take(limit);

            foreach (var expense in orders)
            {
                // A user matches when it belongs to the current user and either both server ids
                // are positive and equal, or both Guids are non-empty and equal. An inactive match
                // returns false, so the search goes on and can still find a later active match;
                // otherwise the result is null.
                expense.User = App.LocalDb.Table<User>().ToList().FirstOrDefault(user =>
                {
                    if (user.UserId == CurrentUser.Id && ((user.ServerId > 0 && expense.FkUserServerId > 0 && user.ServerId == expense.FkUserServerId) || (!user.Id.Equals(Guid.Empty) && !expense.FkUserUUID.Equals(Guid.Empty) && user.Id.Equals(expense.FkUserUUID))))
                    {
                        return user.IsActif == 1;
                    }
                    return false;
                });
                // Categories match only by server id, so a category without a positive server id
                // is never attached.
                expense.ExpenseCategory = App.LocalDb.Table<ExpenseCategory>().ToList().FirstOrDefault(ca =>
                     (ca.UserId == CurrentUser.Id && ca.ServerId > 0 && expense.FkCategoryServerId > 0 && ca.ServerId == expense.FkCategoryServerId && ca.IsActif == 1));
            }

            return Task.FromResult(orders.ToList());
        }

        /// <summary>
        /// Relations are loaded for every row before filtering, because the search below reads
        /// User.FullName.
        /// </summary>
        public Task<List<Expense>> SearchExpenses(string searchKey, int limit = 0)
        {
            var expenses = App.LocalDb.Table<Expense>().ToList();
            foreach (var expense in expenses)
            {
                expense.User = App.LocalDb.Table<User>().ToList().FirstOrDefault(user =>
                {
                    if (user.UserId == CurrentUser.Id && ((user.ServerId > 0 && expense.FkUserServerId > 0 && user.ServerId == expense.FkUserServerId) || (!user.Id.Equals(Guid.Empty) && !expense.FkUserUUID.Equals(Guid.Empty) && user.Id.Equals(expense.FkUserUUID))))
                    {
                        return user.IsActif == 1;
                    }
                    return false;
                });
                expense.ExpenseCategory = App.LocalDb.Table<ExpenseCategory>().ToList().FirstOrDefault(ca =>
                      (ca.UserId == CurrentUser.Id && ca.ServerId > 0 && expense.FkCategoryServerId > 0 && ca.ServerId == expense.FkCategoryServerId && ca.IsActif == 1));
            }

            // A row matches when its ExNumber or its user's FullName passes UnSignContains. Null
            // or blank fields are skipped rather than tested.
            IEnumerable<Expense> result = expenses.ToList().FindAll(inv => inv.UserId == CurrentUser.Id && ((!string.IsNullOrWhiteSpace(inv.ExNumber) && inv.ExNumber.UnSignContains(searchKey)) || (inv.User != null && inv.User.FullName != null && inv.User.FullName.UnSignContains(searchKey))) && (inv.IsActif == 1)).OrderByDescending(iv => iv.EditDate).ThenBy(iv => iv.ExDate);
            if (limit > 0)
                result = result.Take(limit);
            return Task.FromResult(result.ToList());
        }

        /// <summary>
        /// An empty Guid, on either side, never matches, so it yields a task holding null.
        /// </summary>
        public Task<Expense> GetExpenseDetail(Guid id)
        {
            // The lookup is by local Guid only, not by server id.
            var expense = App.LocalDb.Table<Expense>().ToList().Find(i => (!i.Id.Equals(Guid.Empty)) && (!id.Equals(Guid.Empty)) && i.Id.Equals(id));
            if (expense != null)
            {
                GetRelations(expense);
                GetListExpenseProducts(expense);
                return Task.FromResult(expense);
            }
            else
                return Task.FromResult<Expense>(null);
        }

        public Task<List<ExpenseCategory>> GetCategories()
        {
            var userId = CurrentUser.Id;
            // Unlike the other queries, this filter is applied to the table query before ToList,
            // and the sort by Name runs in memory.
            return Task.FromResult(App.LocalDb.Table<ExpenseCategory>().Where(ca => ca.UserId == userId && ca.IsActif == 1).ToList().OrderBy(ca => ca.Name).ToList());
        }

        /// <summary>
        /// The lines are stored in their order, the stored ones left out retired, and the
        /// expense's totals are theirs; everything is flagged for the next sync.
        /// </summary>
        public Task<bool> SaveExpense(Expense expense, IList<ExpenseProduct> lines)
        {
            var userId = CurrentUser.Id;
            // One timestamp is shared, so the retired lines, the saved lines and the expense all
            // get the same EditDate.
            var now = DateTime.Now;
            var saved = false;
            // Running everything in one transaction commits the retirements, the line writes and
            // the expense write together.
            App.LocalDb.RunInTransaction(() =>
            {
                // Stored lines are found by a positive server id or by the expense's Guid. The
                // Guid test has no empty-Guid guard here.
                var stored = App.LocalDb.Table<ExpenseProduct>().Where(ip => ip.UserId == userId).ToList()
                    .FindAll(ip => (ip.FkExpenseId > 0 && ip.FkExpenseId == expense.ServerId) || ip.FKExpenseAppId.Equals(expense.Id));
                // Lines are soft-deleted, not removed. For example, with stored A, B, C and
                // incoming B, D, lines A and C are set inactive and flagged for sync, B is
                // replaced and D is inserted.
                foreach (var removed in stored.Where(ip => ip.IsActif == 1 && !lines.Any(l => l.Id == ip.Id)))
                {
                    removed.IsActif = 0;
                    removed.EditDate = now;
                    removed.IsToSync = true;
                    App.LocalDb.Update(removed);
                }
                for (var i = 0; i < lines.Count; i++)
                {
                    var line = lines[i];
                    line.UserId = userId;
                    line.FKExpenseAppId = expense.Id;
                    // This can be 0 for an expense not yet on the server; the Guid link set above
                    // still ties the line to it.
                    line.FkExpenseId = expense.ServerId;
                    // Position is the 1-based list index, so the Position ordering in
                    // GetListExpenseProducts gives back this list order.
                    line.Position = i + 1;
                    line.IsActif = 1;
                    line.EditDate = now;
                    line.IsToSync = true;
                    App.LocalDb.InsertOrReplace(line);
                }
                expense.UserId = userId;
                // Keeps an existing positive user server id and otherwise falls back to the
                // current user's id.
                expense.FkUserServerId = expense.FkUserServerId > 0 ? expense.FkUserServerId : userId;
                // The cached totals are sums over the given lines only; an empty list gives zero.
                expense.CachePrice = lines.Sum(l => l.TotalPrice);
                expense.CacheAmountOfTax = lines.Sum(l => l.AmountOfTax);
                expense.CachePriceWithTax = lines.Sum(l => l.TotalPriceWithTax);
                expense.EditDate = now;
                expense.IsToSync = true;
                // Set inside the lambda and read after the transaction returns. It is true when
                // InsertOrReplace reports an affected row.
                saved = App.LocalDb.InsertOrReplace(expense) > 0;
            });
            return Task.FromResult(saved);
        }

        private void GetRelations(Expense expense)
        {
            // Attachment links of expenses match the expense by server id or by local Guid,
            // excluding deleted and inactive links.
            expense.MediaLinks = App.LocalDb.Table<MediaLink>().ToList().FindAll(medl => (medl.UserId == CurrentUser.Id) && medl.LinkTable == "expense" && ((medl.FkColumnServerId > 0 && medl.FkColumnServerId == expense.ServerId) || (!medl.FkColumnAppliId.Equals(Guid.Empty) && medl.FkColumnAppliId.Equals(expense.Id))) && (!medl.IsDelete) && (medl.IsActif == 1)).ToObservableCollection();
            expense.User = App.LocalDb.Table<User>().ToList().FirstOrDefault(user =>
            {
                if (user.UserId == CurrentUser.Id && ((user.ServerId > 0 && expense.FkUserServerId > 0 && user.ServerId == expense.FkUserServerId) || (!user.Id.Equals(Guid.Empty) && !expense.FkUserUUID.Equals(Guid.Empty) && user.Id.Equals(expense.FkUserUUID))))
                {
                    return user.IsActif == 1;
                }
                return false;
            });
            expense.ExpenseCategory = App.LocalDb.Table<ExpenseCategory>().ToList().FirstOrDefault(ca =>
                   (ca.UserId == CurrentUser.Id && ca.ServerId > 0 && expense.FkCategoryServerId > 0 && ca.ServerId == expense.FkCategoryServerId && ca.IsActif == 1));

            foreach (var medl in expense.MediaLinks)
            {
                // Each link's media is found by a positive server id or by a non-empty Guid, and
                // must be active.
                medl.Media = App.LocalDb.Table<Media>().ToList().FirstOrDefault(med =>
                    (med.UserId == CurrentUser.Id) && ((medl.FkMediaServerId > 0 && medl.FkMediaServerId == med.ServerId) || (!medl.FkMediaAppliId.Equals(Guid.Empty) && !med.Id.Equals(Guid.Empty) && medl.FkMediaAppliId.Equals(med.Id))) && (med.IsActif == 1)
                );
            }
            // Drops links whose media was not found or is inactive, replacing the collection built
            // above.
            expense.MediaLinks = expense.MediaLinks.Where(me => me.Media != null).ToObservableCollection();
        }

        private void GetListExpenseProducts(Expense expense)
        {
            // Only active lines are kept, matched like the other relations and ordered by
            // Position.
            expense.LinkExpenseProducts = App.LocalDb.Table<ExpenseProduct>().ToList().FindAll(ip => (ip.UserId == CurrentUser.Id) && ((ip.FkExpenseId > 0 && ip.FkExpenseId == expense.ServerId) || (!ip.FKExpenseAppId.Equals(Guid.Empty) && !expense.Id.Equals(Guid.Empty) && ip.FKExpenseAppId.Equals(expense.Id))) && (ip.IsActif == 1)).OrderBy(p => p.Position).ToObservableCollection();
        }


    }
}
