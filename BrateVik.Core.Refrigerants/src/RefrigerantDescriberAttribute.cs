/*
 * Class attribute that identifies a refrigerant type: setting Fluid also sets its Name and Id, and
 * its Key is fixed at −1.
 */
using System;

namespace BrateVik.Core.Refrigerants
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class RefrigerantDescriberAttribute : EntityDescriberAttribute
    {
        private string _Fluid;

        public string Fluid
        {
            get { return _Fluid; }
            set { _Fluid = value; Name = value; Id = value; }
        }

        public override int Key => -1;
    }
}
