using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evrelor.IServices;
using Evrelor.Models;
using Xamarin.Forms.Extensions;

namespace Evrelor.Services
{
    /// <summary>
    /// The absences of the local database, latest start first, each with its employee and the
    /// list of absence types (its type's position in AbsenceIndex) that its name and picker use.
    /// </summary>
    public class AbsenceService : BaseService, IAbsenceService
    {
        /// <summary>
        /// A page of all the absences.
        /// </summary>
        public Task<List<Absence>> GetAbsences(int offset, int count)
        {
            return Task.FromResult(Fill(Active().Skip(offset).Take(count).ToList()));
        }

        /// <summary>
        /// A page of the signed-in user's own absences.
        /// </summary>
        public Task<List<Absence>> GetAbsencesRequest(int offset, int count)
        {
            var userId = CurrentUser.Id;
            return Task.FromResult(Fill(Active().Where(a => a.FkUserId == userId).Skip(offset).Take(count).ToList()));
        }

        /// <summary>
        /// The absences whose number, employee, type or comment holds the text.
        /// </summary>
        public Task<List<Absence>> SearchAbsences(string text, int count)
        {
            var absences = Fill(Active().ToList());
            return Task.FromResult(absences.Where(a => a.Code.ToString() == text.Trim() || (a.FkUser?.FullName).UnSignContains(text)
                || a.NameAbsenceType.UnSignContains(text) || a.Comment.UnSignContains(text)).Take(count).ToList());
        }

        /// <summary>
        /// One absence with its employee and types; null if none.
        /// </summary>
        public Task<Absence> GetAbsenceDetail(Guid id)
        {
            var userId = CurrentUser.Id;
            var absence = App.LocalDb.Table<Absence>().FirstOrDefault(a => a.Id == id && a.UserId == userId);
            return Task.FromResult(absence == null ? null : Fill(new List<Absence> { absence }).Single());
        }

        IEnumerable<Absence> Active()
        {
            var userId = CurrentUser.Id;
            return App.LocalDb.Table<Absence>().Where(a => a.UserId == userId && a.IsActif == 1).ToList()
                .OrderByDescending(a => a.DateStart).ThenByDescending(a => a.Code);
        }

        /// <summary>
        /// Gives each absence its employee (FkUser, and User as NewAbsenceRequestViewModel does),
        /// the active types numbered in order, and its type's number (-1 for a type not listed).
        /// </summary>
        List<Absence> Fill(List<Absence> absences)
        {
            var userId = CurrentUser.Id;
            var users = App.LocalDb.Table<User>().Where(u => u.UserId == userId && u.IsActif == 1).ToList();
            var types = App.LocalDb.Table<AbsenceType>().Where(t => t.UserId == userId && t.IsActif == 1).ToList();
            for (int i = 0; i < types.Count; i++)
            {
                types[i].Index = i;
            }
            foreach (var absence in absences)
            {
                absence.FkUser = users.FirstOrDefault(u => u.ServerId == absence.FkUserId);
                absence.User = users.FirstOrDefault(u => u.ServerId == absence.UserId);
                absence.ListAbsenceType = types;
                absence.AbsenceIndex = types.FirstOrDefault(t => t.ServerId == absence.AbsenceType)?.Index ?? -1;
            }
            return absences;
        }
    }
}
