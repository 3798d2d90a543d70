using D23API.Base;

namespace MediaIntegration.Utils
{
    // ReSharper disable once MemberCanBePrivate.Global
    public static class ModelStateExtensions
    {
        /// <summary>
        /// Не удален и не отсоединен ли объект
        /// </summary>
        /// <param name="model">Объект для базы</param>
        public static bool NotDeletedNotDetached(this IBaseModel model) =>
            model.ModelState is not (ModelStateEnum.Deleted or ModelStateEnum.Detached);

        /// <summary>
        /// Умный DeleteDetachState метод для объекта. <br/>
        /// Если объект новый - отсоединен, иначе - удален
        /// </summary>
        /// <param name="model">Объект для базы</param>
        public static void SetDeletedOrDetachedState(this IBaseModel model)
        {
            var deleted_detached_state = model.ModelState ==
                                         ModelStateEnum.New
                ? ModelStateEnum.Detached // Удаляем из контекста (в памяти) трек
                : ModelStateEnum.Deleted; // Удаляем из БД

            model.SetModelState(deleted_detached_state);
        }
    }
}
