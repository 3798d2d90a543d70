// Stand-in for the host SDK's D23API.Base: the model state contract of the host's models.
using System;

namespace D23API.Base
{
    public enum ModelStateEnum
    {
        None = 0,
        New,
        Modified,
        Deleted,
        Unchanged,
        Detached
    }

    public interface IBaseModel
    {
        int Id { get; set; }

        ModelStateEnum ModelState { get; set; }

        event EventHandler<ModelStateEnum> ModelStateChanged;

        void SetModelState(ModelStateEnum state, bool notify = true);
    }
}
