// Namespaces that MenuUtils imports: Reminders and Works have no view model, and the other modules'
// view models land with their screens.

namespace Evrelor.ViewModels.Reminders
{
}

namespace Evrelor.ViewModels.Works
{
}

namespace Evrelor.ViewModels.Absences
{
}

namespace Evrelor.ViewModels.Calendar
{
}

namespace Evrelor.ViewModels.Equipments
{
}

namespace Evrelor.ViewModels.Expenses
{
}

namespace Evrelor.ViewModels.Invoices
{
}

namespace Evrelor.ViewModels.Issues
{
}

namespace Evrelor.ViewModels.Quotes
{
}
