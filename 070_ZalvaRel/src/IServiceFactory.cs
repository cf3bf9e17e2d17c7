/*
 * Creates a service object from a given IServiceProvider.
 */
using System;

internal interface IServiceFactory
{
  object CreateService(IServiceProvider serviceProvider);
}
