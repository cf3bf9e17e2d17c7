/*
 * Holds a ServiceParams instance and an endpoint Uri together. Both are fixed at construction and
 * read back unchanged through the two getters.
 */
using System;
using RalroLin.Contract.CommunicationManager;

internal sealed class ServiceParamsContext {
	private readonly ServiceParams serviceParams;
	private readonly Uri endpoint;
	internal ServiceParamsContext(ServiceParams serviceParams, Uri endpoint) {
		this.serviceParams = serviceParams;
		this.endpoint = endpoint;
	}

	internal ServiceParams GetServiceParams() {
		return serviceParams;
	}

	internal Uri GetEndpoint() {
		return endpoint;
	}
}
