// This class wraps the float[] array 
// It abstracts away the array away, placing the method and properties we wish to expose into a simplier interface
public class LeanAudioStream
{
	// This is the current position we are in the stream/file
	public int position;

	// You can create the clip as a member variable
	public UnityEngine.AudioClip audioClip;

	// Or reference an existing array
	public float[] audioArr;


	// You can create the stream with a given float[]
	public LeanAudioStream( float[] audioArr ){
		this.audioArr = audioArr;
	}

	// When we read this audio data... we store where we were within our array
	public void OnAudioRead( float[] data ){
		for( int i = 0; i < data.Length; i++ ){
			data[i] = audioArr[position];
			position++;
		}
	}
	
	
	// Note: when we set the position of this clip... Tell us where we should be position wise within the audioArr
	public void OnAudioSetPosition( int newPosition ){
		position = newPosition;
	}
}
