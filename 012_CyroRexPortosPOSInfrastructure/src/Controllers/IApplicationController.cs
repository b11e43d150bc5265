namespace CyroRex.Portos.POS.Infrastructure.Controllers
{
    /// <summary>
    /// The controller that leads the application from screen to screen; the start resolves it once
    /// the modules are initialized.
    /// </summary>
    public interface IApplicationController
    {
    }
}
