/*
 * Module named "MyModule" whose Load binds IModuleInterface to ModuleClass; its Serializable
 * attribute lets ModuleExample auto-load it.
 */
using System;
using ValleFen.Core;

namespace ValleFen.Example.Examples
{
    [Serializable]
    public class MyModule : InjectorModule
    {
        #region Overrides of InjectorModule

        public override void Load()
        {
            this.Bind<IModuleInterface>().To<ModuleClass>();
        }

        public override String Name
        {
            get { return "MyModule"; }
        }

        #endregion
    }
}
