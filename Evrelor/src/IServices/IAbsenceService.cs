/*
 * Read-only contract for absences: two paged lists that take an offset and a count, a text search
 * capped by count, and one absence by Guid.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evrelor.Models;

namespace Evrelor.IServices
{
    public interface IAbsenceService
    {
        Task<List<Absence>> GetAbsences(int offset, int count);

        Task<List<Absence>> GetAbsencesRequest(int offset, int count);

        Task<List<Absence>> SearchAbsences(string text, int count);

        Task<Absence> GetAbsenceDetail(Guid id);
    }
}
