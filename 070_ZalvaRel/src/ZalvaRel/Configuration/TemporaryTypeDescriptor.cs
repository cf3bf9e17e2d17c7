/*
 * Supplies a minimal type descriptor context that carries only an object and one of its property
 * descriptors, for converter or editor calls that read Instance or PropertyDescriptor. Container,
 * both change notifications and GetService all throw NotSupportedException, so it fits only code
 * that touches nothing but those two members.
 */
using System;
using System.ComponentModel;

namespace ZalvaRel.Configuration
{
	public class TemporaryTypeDescriptor : ITypeDescriptorContext, IServiceProvider
	{
		private readonly object instance;

		private readonly PropertyDescriptor propertyDescriptor;

		public TemporaryTypeDescriptor(object instance, PropertyDescriptor propertyDescriptor)
		{
			this.instance = instance;
			this.propertyDescriptor = propertyDescriptor;
		}

		IContainer ITypeDescriptorContext.Container
		{
			get { throw new NotSupportedException(); }
		}

		object ITypeDescriptorContext.Instance
		{
			get { return this.instance; }
		}

		void ITypeDescriptorContext.OnComponentChanged()
		{
			throw new NotSupportedException();
		}

		bool ITypeDescriptorContext.OnComponentChanging()
		{
			throw new NotSupportedException();
		}

		PropertyDescriptor ITypeDescriptorContext.PropertyDescriptor
		{
			get { return this.propertyDescriptor; }
		}

		object IServiceProvider.GetService(Type serviceType)
		{
			throw new NotSupportedException();
		}
	}
}
