/*
 * Persistent singleton that hands each frame's input to registered IInputConsumer objects. Only
 * consumers at the most urgent priority are called. A default handler runs when there are no
 * consumers or none of them reports handling the input. Registration ignores null and
 * already-registered consumers.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputManager : MonoBehaviour
{
    private readonly List<IInputConsumer> consumers = new List<IInputConsumer>();

    public static InputManager Instance { get; private set; }

    private void Awake()
    {
        // The first instance survives scene loads; any later copy destroys its whole GameObject.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void RegisterConsumer(IInputConsumer consumer)
    {
        if (consumer != null && !consumers.Contains(consumer))
        {
            consumers.Add(consumer);
        }
    }

    public void UnregisterConsumer(IInputConsumer consumer)
    {
        if (consumer != null && consumers.Contains(consumer))
        {
            consumers.Remove(consumer);
        }
    }

    private void Update()
    {
        if (consumers.Count == 0)
        {
            // Traitement par défaut
            ProcessDefaultInput();
            return;
        }

        // Trouver la plus haute priorité parmi les consommateurs
        InputPriority highestPriority = InputPriority.Lowest;
        foreach (IInputConsumer consumer in consumers)
        {
            // A smaller Priority value wins. The search starts from Lowest and keeps any value
            // below the current best.
            if (consumer.Priority < highestPriority)
            {
                highestPriority = consumer.Priority;
            }
        }

        // Appeler HandleInput pour tous les consommateurs avec cette priorité
        List<IInputConsumer> prioritizedConsumers = consumers.FindAll(c => c.Priority == highestPriority);
        bool inputHandled = false;
        // Every consumer at the winning priority is called, even after one returns true. Consumers
        // at other priorities get nothing this frame.
        foreach (IInputConsumer consumer in prioritizedConsumers)
        {
            if (consumer.HandleInput())
            {
                inputHandled = true;
            }
        }

        // Si aucun input n’a été traité, appeler le traitement par défaut
        if (!inputHandled)
        {
            ProcessDefaultInput();
        }
    }

    private void ProcessDefaultInput()
    {
    }
}
