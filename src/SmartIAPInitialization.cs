/*
 * Builds the in-app purchase setup at startup from the build configuration and then removes
 * itself. It creates an inactive agent object, fills in the keys, store and product lists,
 * activates the agent, adds a listener object, and destroys its own GameObject.
 */
using System;
using System.Linq;
using UnityEngine;

public class SmartIAPInitialization : MonoBehaviour
{
   #region Methods

    protected void Start() {

        BuildConfigCollection.BuildConfiguration buildConfiguration = BuildConfigLoader.LoadConfiguration();
        var agentGameObject = new GameObject("SmartIAPAgent");
        // The object stays inactive while fields are set, so the agent's Awake only runs after
        // activation, with the values already filled in.
        agentGameObject.SetActive(false);
        var agent = agentGameObject.AddComponent<SmartIAPAgent>();
        agent.googlePlayPublicKey = buildConfiguration.StorePublicKey;
        agent.samsungGroupId = buildConfiguration.SamsungGroupId;
        switch (buildConfiguration.Store)
        {
            case StoreType.Google:
                agent.store = SmartIAPStoreSelection.GooglePlay;
                break;
            case StoreType.Amazon:
                agent.store = SmartIAPStoreSelection.AmazonAppstore;
                break;
            case StoreType.Samsung:
                agent.store = SmartIAPStoreSelection.SamsungApps;
                break;
            default:
                // Any store other than Google, Amazon or Samsung throws before the agent is
                // activated.
                throw new ArgumentOutOfRangeException();
        }
        agent.nonconsumableProductSkus = buildConfiguration.Purchases.Select(purchase => purchase.Sku).ToArray();
        // Each entry pairs a Samsung SKU with the common SKU as "samsungSku:sku".
        agent.samsungSkusMap = buildConfiguration.Purchases.Select(purchase => purchase.SamsungSku + ":" + purchase.Sku).ToArray();
        if (buildConfiguration.Store == StoreType.Samsung)
        {
            // Test mode is set only for Samsung builds.
            agent.testMode = buildConfiguration.SamsungTestPurchase;
        }
        agentGameObject.SetActive(true);
        var listenerGameObject = new GameObject("SmartIAPListener");
        listenerGameObject.AddComponent<SmartIAPListener>();

        Destroy(gameObject);
    }

#endregion
}
