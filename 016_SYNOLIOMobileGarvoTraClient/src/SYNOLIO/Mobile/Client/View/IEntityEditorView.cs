using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.View
{
    public interface IEntityEditorView : IView
    {
        Action Save { get; set; }
        Action RetrySending { get; set; }
        void SetEntity(SYNOLIO.Mobile.Entity.IMobileEntity entity);
        SYNOLIO.Mobile.Entity.IMobileEntity GetEntity();
    }
}
